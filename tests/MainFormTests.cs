using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace CaldeVan.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void MainOpensTheWindowInTheSavedLanguage()
        {
            // Main loads this file, so the window must come up in Japanese.
            File.WriteAllText(Config.FilePath, "{\"lang\":\"ja\",\"accounts\":[]}");
            string[] menus = null;
            string log = null;
            Ui.Run(() =>
            {
                // Application.Run inside Main blocks until the window closes, so a WinForms timer
                // on the same thread finds the form, reads it and closes it from within that loop.
                var timer = new Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    var f = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                    // Ticks that come before the main window is open do nothing.
                    if (f == null) return;
                    timer.Stop();
                    menus = f.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                    log = Ui.Field<TextBox>(f, "_log").Text;
                    f.Close();
                };
                timer.Start();
                // Main is private, so it is called through reflection.
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                timer.Dispose();
            });
            Assert.Equal(new[] { "アカウント(&A)", "ダウンロード(&D)", "オプション(&O)" }, menus);
            Assert.Contains("準備完了", log);
        }

        [Fact]
        public void SignInFromTheAccountMenuKeepsTheAccountAndLogsIt()
        {
            // English, so the log and menu texts can be checked word for word.
            Strings.SetLang("en");
            // A fresh Config, so the only account present at the end is the one this sign-in adds.
            var cfg = new Config();
            Ui.Run(() =>
            {
                using (var f = new MainForm(cfg))
                {
                    f.Show();
                    // The person at the verification page: approve the code once the dialog shows it.
                    // The dialog is closed after 30 seconds, so a sign-in that never ends fails the test.
                    var timer = new Timer { Interval = 50 };
                    DateTime end = DateTime.UtcNow.AddSeconds(30);
                    bool answered = false;
                    timer.Tick += delegate
                    {
                        var login = Application.OpenForms.OfType<MsaLoginForm>().FirstOrDefault();
                        if (login == null) return;
                        // The code is read from the label's Tag, and it stays null until the
                        // dialog has received it.
                        string code = Ui.Field<Label>(login, "_lblCode").Tag as string;
                        // Off the UI thread: a blocking wait here would hold the continuations it needs.
                        if (!answered && code != null) { answered = true; Task.Run(() => StandIn.Answer(code, "Steve", "approve")); }
                        if (DateTime.UtcNow > end) login.Close();
                    };
                    timer.Start();
                    var account = (ToolStripMenuItem)f.MainMenuStrip.Items[0];
                    // The click opens the sign-in dialog modally, so the timer's ticks run inside
                    // that dialog's loop until it closes.
                    account.DropDownItems[0].PerformClick();
                    timer.Dispose();
                    // MsaDone is posted with BeginInvoke and can run after the dialog returns, so
                    // the test pumps until the account is in.
                    Ui.Until(() => cfg.Accounts.Count == 1);
                    Assert.Contains("Microsoft sign-in ok: Steve", Ui.Field<TextBox>(f, "_log").Text);
                    // Index 2, because the add entry and the separator come before the accounts.
                    Assert.Equal("Steve", ((ToolStripMenuItem)f.MainMenuStrip.Items[0]).DropDownItems[2].Text);
                }
            });
            Account saved = Config.Load().Accounts.Single();
            Assert.Equal("Steve", saved.Name);
            // The UUID must come back as 32 lowercase hex digits with no dashes.
            Assert.Matches("^[0-9a-f]{32}$", saved.Uuid);
            Assert.NotNull(saved.Refresh);
        }

        [Fact]
        public void PickingALanguageSavesItAndLaterDialogsUseIt()
        {
            // The test starts in Chinese, so picking the second entry makes a visible change.
            Strings.SetLang("zh");
            Ui.Run(() =>
            {
                using (var f = new MainForm(new Config()))
                {
                    f.Show();
                    // The third menu is Options, and its first entry is the language submenu.
                    var lang = (ToolStripMenuItem)((ToolStripMenuItem)f.MainMenuStrip.Items[2]).DropDownItems[0];
                    Assert.Equal(Strings.LangNames, lang.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                    lang.DropDownItems[1].PerformClick();
                    Assert.Equal("Options(&O)", f.MainMenuStrip.Items[2].Text);
                    // A dialog opened after the change picks up the new language with nothing
                    // passed to it.
                    using (var d = new ModDialog(new Config(), new List<string>(), "", Path.GetTempPath(), "shader"))
                        Assert.Equal("Shader Pack Download", d.Text);
                }
            });
            // The second language entry is saved as "en".
            Assert.Equal("en", Config.Load().Lang);
        }
    }
}
