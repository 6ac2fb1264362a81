using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CaldeVan.Tests
{
    public class ModTests
    {
        static string NewDir()
        {
            // A random folder for each test keeps the files of one test out of the checks of
            // another, such as the file list checked at the end of the second test.
            string d = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>Searches in the dialog as a person does, picks the first hit and downloads its first file.</summary>
        static void SearchAndDownload(ModDialog d, int source, string query)
        {
            d.Show();
            // The index picks the source; the second test's comment shows that index 1 is
            // CurseForge.
            Ui.Field<ComboBox>(d, "_srcCombo").SelectedIndex = source;
            Ui.Field<TextBox>(d, "_qBox").Text = query;
            Ui.Field<Button>(d, "_btnSearch").PerformClick();
            // _hits stays null until the search reply has been handled.
            Ui.Until(() => Ui.Field<List<ModSource.ModHit>>(d, "_hits") != null);
            // Selecting a row starts loading its files, and the download button is enabled only
            // once a file can be picked.
            Ui.Field<ListView>(d, "_list").Items[0].Selected = true;
            Button dl = Ui.Field<Button>(d, "_btnDl");
            Ui.Until(() => dl.Enabled);
            dl.PerformClick();
        }

        [Fact]
        public void ModDialogFindsAModListsItsFilesAndDownloadsOne()
        {
            string dir = NewDir();
            Ui.Run(() =>
            {
                using (var d = new ModDialog(new Config(), new List<string> { "1.20.1" }, "", dir, "mod"))
                {
                    SearchAndDownload(d, 0, "compass");
                    Assert.Equal("Ore Compass", Ui.Field<ListView>(d, "_list").Items[0].Text);
                    Label status = Ui.Field<Label>(d, "_status");
                    Ui.Until(() => status.Text == Strings.F("ModDlOk", "ore-compass-2.3.0.jar"));
                    // The finished message has to fit inside the status label's width without
                    // being clipped.
                    Assert.True(TextRenderer.MeasureText(status.Text, status.Font).Width <= status.Width, "status clipped at " + status.Width);
                }
            });
            Assert.True(File.Exists(Path.Combine(dir, "ore-compass-2.3.0.jar")));
        }

        [Fact]
        public void AFileWithoutAKnownExtensionIsSavedAsJarAndNotDownloadedTwice()
        {
            string dir = NewDir();
            Ui.Run(() =>
            {
                using (var d = new ModDialog(new Config(), new List<string>(), "", dir, "mod"))
                {
                    // CurseForge gives this file no downloadUrl, so the built URL ends in "download".
                    SearchAndDownload(d, 1, "pocket");
                    Label status = Ui.Field<Label>(d, "_status");
                    // The name is the last URL segment, "download", with ".jar" added because it
                    // has no known extension.
                    Ui.Until(() => status.Text == Strings.F("ModDlOk", "download.jar"));
                    Button dl = Ui.Field<Button>(d, "_btnDl");
                    Ui.Until(() => dl.Enabled);
                    // A second click for the same file must report it as already there, and must
                    // not write a second copy.
                    dl.PerformClick();
                    Ui.Until(() => status.Text == Strings.F("ModDlHave", "download.jar"));
                }
            });
            Assert.Equal(new[] { "download.jar" }, Directory.GetFiles(dir).Select(Path.GetFileName));
        }

        [Fact]
        public void FilesThatArriveAfterTheirRowWasLeftAreDropped()
        {
            Ui.Run(() =>
            {
                using (var d = new ModDialog(new Config(), new List<string>(), "", NewDir(), "mod"))
                {
                    d.Show();
                    // An empty query lists the whole catalogue.
                    Ui.Field<Button>(d, "_btnSearch").PerformClick();
                    Ui.Until(() => Ui.Field<List<ModSource.ModHit>>(d, "_hits") != null);
                    ListView list = Ui.Field<ListView>(d, "_list");
                    list.Items[0].Selected = true;
                    // The row's files arrive while the UI is busy, and the row is left before that
                    // reply is handled.
                    Thread.Sleep(1000);
                    // The row is left before any message is pumped, so the queued files reply is
                    // handled with nothing selected.
                    list.Items[0].Selected = false;
                    // Pumps for about half a second (25 × 20 ms) so the late reply is surely
                    // handled.
                    for (int i = 0; i < 25; i++) { Application.DoEvents(); Thread.Sleep(20); }
                    // The late reply must leave the download off and the file list empty.
                    Assert.False(Ui.Field<Button>(d, "_btnDl").Enabled);
                    Assert.Empty(Ui.Field<ComboBox>(d, "_fileCombo").Items);
                }
            });
        }

        static string[] Names(List<ModSource.ModHit> hits) { return hits.Select(h => h.Name).ToArray(); }

        [Fact]
        public void ModrinthFiltersByVersionAndLoaderAndSortsByDownloadsOrRelevance()
        {
            // The arguments are type, source, query, game version and loader; with an empty query
            // and the 1.21.1/fabric filter, two mods match, in this order.
            Assert.Equal(new[] { "Swift Render", "Pocket Minimap" }, Names(ModSource.Search("mod", "modrinth", "", "1.21.1", "fabric")));
            // Pocket Minimap has the word in its title, Ore Compass only in its summary, with more downloads.
            Assert.Equal(new[] { "Pocket Minimap", "Ore Compass" }, Names(ModSource.Search("mod", "modrinth", "minimap", null, null)));
            // A resource-pack search returns only resource packs, with no version or loader given.
            Assert.Equal(new[] { "Soft Tones" }, Names(ModSource.Search("resourcepack", "modrinth", "", null, null)));
            // Of the mod's files, only the one for 1.20.1 and fabric is returned.
            Assert.Equal(new[] { "0.5.8" }, ModSource.Files("mod", "modrinth", "sWfT4rNd", "1.20.1", "fabric").Select(f => f.Name));
            Assert.Equal(new[] { "1.4" }, ModSource.Files("resourcepack", "modrinth", "sOfTt0nE", null, null).Select(f => f.Name));
        }

        [Fact]
        public void CurseForgeFiltersByLoaderAndVersionAndGivesNumericIdsAsText()
        {
            // With no query and no filters, all three CurseForge mods are returned.
            Assert.Equal(new[] { "Swift Render", "Ore Compass", "Pocket Minimap" }, Names(ModSource.Search("mod", "curseforge", "", null, null)));
            ModSource.ModHit hit = ModSource.Search("mod", "curseforge", "", "1.21.1", "neoforge").Single();
            // CurseForge ids are numbers, but they come back as text.
            Assert.Equal("410202", hit.Id);
            // A version filter alone, with no loader, still narrows the list to a single file.
            Assert.Equal(new[] { "Ore Compass 2.3.0-neo" }, ModSource.Files("mod", "curseforge", hit.Id, "1.21.1", null).Select(f => f.Name));
        }

        [Fact]
        public void CurseForgeFallsThroughToTheSecondHostWhenTheFirstIsOff()
        {
            // The file switches the first host off; the finally block deletes it so later tests
            // find the host on again.
            File.WriteAllText(StandIn.MirrorOff, "");
            try
            {
                Assert.Equal(new[] { "Clear Skies" }, Names(ModSource.Search("shader", "curseforge", "", null, null)));
            }
            finally { File.Delete(StandIn.MirrorOff); }
        }
    }
}
