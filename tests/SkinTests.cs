/*
 * Drives the skin UI on the UI thread through Ui helpers. One test selects a cape in SkinDialog
 * and then reads the profile back from the service to confirm the change. The other renders a
 * 64x32 skin in SkinViewer3D and counts lime pixels on each half of the image.
 */
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace CaldeVan.Tests
{
    public class SkinTests
    {
        [Fact]
        public async Task SkinDialogListsTheCapesAndUseCapeMakesOneActive()
        {
            MsaAuth.MsaAccount msa = StandIn.SignIn("Kai");
            var acc = new Account { Name = msa.Name, Uuid = msa.Uuid, Refresh = msa.RefreshToken };
            Ui.Run(() =>
            {
                using (var d = new SkinDialog(acc))
                {
                    d.Show();
                    var list = Ui.Field<ListView>(d, "_capeList");
                    // Capes load asynchronously, so the test waits until both rows exist and the
                    // first one carries a Tag before reading any text.
                    Ui.Until(() => list.Items.Count == 2 && list.Items[0].Tag != null);
                    Assert.Equal("Crimson", list.Items[0].Text);
                    Assert.Equal("Tidewater", list.Items[1].Text);
                    list.Items[1].Selected = true;
                    Ui.Field<Button>(d, "_btnUse").PerformClick();
                    // Count is checked first so Items[1] is only read once it exists; the wait
                    // ends when the second row's third column shows the check mark.
                    Ui.Until(() => list.Items.Count == 2 && list.Items[1].SubItems[2].Text == "✓");
                }
            });
            // Reading the profile with the same access token confirms that the service changed the
            // states, not just the dialog.
            Json.SafeDict profile = Json.D(Json.Parse(await Http.GetStringAuthAsync(
                "https://api.minecraftservices.com/minecraft/profile", msa.AccessToken)));
            object[] capes = Json.A(profile["capes"]);
            Assert.Equal("INACTIVE", Json.S(Json.D(capes[0])["state"]));
            Assert.Equal("ACTIVE", Json.S(Json.D(capes[1])["state"]));
        }

        [Fact]
        public void AnOld64x32SkinHasAnArmOnEachSide()
        {
            // Only the arm's texture is opaque, so every drawn pixel belongs to an arm.
            var skin = new Bitmap(64, 32);
            // Only x 40–55, y 16–31 is filled, so a second arm can appear only if the viewer draws
            // the same texture on both sides.
            using (Graphics g = Graphics.FromImage(skin)) g.FillRectangle(Brushes.Lime, 40, 16, 16, 16);
            int left = 0, right = 0;
            Ui.Run(() =>
            {
                using (var v = new SkinViewer3D { Size = new Size(180, 360) })
                using (var shot = new Bitmap(180, 360))
                {
                    v.SetSkin(skin, false);
                    v.DrawToBitmap(shot, new Rectangle(0, 0, 180, 360));
                    for (int y = 0; y < 360; y++)
                        for (int x = 0; x < 180; x++)
                            if (shot.GetPixel(x, y).G > 100 && shot.GetPixel(x, y).R < 50) { if (x < 90) left++; else right++; }
                }
            });
            // Each side needs more than 100 such pixels, so a missing arm fails the test, and the
            // message reports both counts.
            Assert.True(left > 100 && right > 100, "arm pixels left " + left + ", right " + right);
        }
    }
}
