/*
 * Shows one account's skin and capes in a dialog. The dialog gets an access token off the UI
 * thread, fetches the profile, draws the active skin and cape in a 3D viewer and lists the capes.
 * Background work runs through Task.Run, and every control change is posted back through
 * SafeInvoke, which drops updates once the form is disposed. Each action button goes through Busy,
 * which runs one request and then reloads the profile so the view follows the server's state.
 * Until OnShown has stored _token, each of the four actions returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CaldeVan
{
    internal sealed class SkinDialog : Form
    {
        /// <summary>
        /// Dark palette: ColBg fills the form and both split panels, ColPanel fills the bottom bar,
        /// and ColBorder draws the bar's top line and the button borders.
        /// </summary>
        private static readonly Color ColBg = Color.FromArgb(23, 23, 27);
        private static readonly Color ColPanel = Color.FromArgb(31, 31, 36);
        private static readonly Color ColBorder = Color.FromArgb(46, 46, 54);
        private static readonly Color ColText = Color.FromArgb(232, 232, 232);
        private static readonly Color ColMuted = Color.FromArgb(154, 154, 165);
        /// <summary>
        /// LoadProfile reads this endpoint with the bearer token, and its JSON supplies the skins
        /// and capes arrays.
        /// </summary>
        private const string ProfileUrl = "https://api.minecraftservices.com/minecraft/profile";

        private readonly Account _acc;
        private readonly ListView _capeList;
        private readonly ComboBox _variant;
        private readonly Label _skinLabel;
        private readonly Button _btnUse;
        private readonly Button _btnReset;
        private readonly Button _btnSave;
        private readonly SkinViewer3D _viewer;
        /// <summary>
        /// Holds a copy of the downloaded active skin; each successful profile load disposes the
        /// old one, and OnFormClosed disposes the last.
        /// </summary>
        private Image _lastSkinImg;
        /// <summary>
        /// True when the server reports the active skin's variant as slim, compared
        /// case-insensitively.
        /// </summary>
        private bool _officialSlim;
        /// <summary>
        /// Stays null until OnShown's background task gets a token; it is written off the UI thread
        /// and read by the action handlers as their guard.
        /// </summary>
        private string _token;
        /// <summary>
        /// LoadProfile sets this and _hasActiveSkin together; SaveSkin downloads from this URL.
        /// </summary>
        private string _activeSkinUrl;
        private bool _hasActiveSkin;
        /// <summary>
        /// Maps cape id to texture URL for PreviewCape and is rebuilt on each profile load; a later
        /// duplicate id overwrites the earlier URL.
        /// </summary>
        private readonly Dictionary<string, string> _capeUrls = new Dictionary<string, string>();
        /// <summary>
        /// Cape from FetchOfCape, kept so the "__OF__" row can be previewed without another
        /// download.
        /// </summary>
        private Image _ofCape;

        public SkinDialog(Account acc)
        {
            _acc = acc;
            Text = Strings.F("SkinTitle", acc.Name);
            Font = new Font("Segoe UI", 9f);
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(620, 430);
            MinimumSize = new Size(560, 380);
            BackColor = ColBg;
            ForeColor = ColText;

            _viewer = new SkinViewer3D { Dock = DockStyle.Fill, BackColor = ColBg };
            _capeList = MkList();
            // A selection change both refreshes the button states and starts a preview of the
            // selected cape.
            _capeList.SelectedIndexChanged += delegate { UpdateButtons(); PreviewCape(); };

            _skinLabel = new Label { Text = Strings.Get("SkinSkins"), Dock = DockStyle.Top, ForeColor = ColMuted, BackColor = ColBg, Height = 22 };
            var leftPanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(10, 6, 5, 6), BackColor = ColBg };
            // The label is added after the viewer: WinForms docks in reverse z-order, so the
            // top-docked label takes its strip first and the Fill viewer gets the rest;
            // Controls.Add(split) then Controls.Add(bottom) below relies on the same rule.
            leftPanel.Controls.Add(_viewer);
            leftPanel.Controls.Add(_skinLabel);

            var rightPanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(5, 6, 10, 6), BackColor = ColBg };
            var capeLabel = new Label { Text = Strings.Get("SkinCapes"), Dock = DockStyle.Top, ForeColor = ColMuted, BackColor = ColBg, Height = 22 };
            _capeList.Dock = DockStyle.Fill;
            rightPanel.Controls.Add(_capeList);
            rightPanel.Controls.Add(capeLabel);

            var split = new SplitContainer { Dock = DockStyle.Fill, BackColor = ColBg, BorderStyle = BorderStyle.None, SplitterWidth = 4 };
            split.Panel1.BackColor = ColBg;
            split.Panel2.BackColor = ColBg;
            split.Panel1.Controls.Add(leftPanel);
            split.Panel2.Controls.Add(rightPanel);

            var bottom = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlowDirection = FlowDirection.LeftToRight, BackColor = ColPanel, Padding = new Padding(8, 8, 8, 8)
            };
            // Draws a one-pixel ColBorder line across the top edge of the bar to separate it from
            // the split area.
            bottom.Paint += delegate(object s, PaintEventArgs e) { using (Pen p = new Pen(ColBorder)) e.Graphics.DrawLine(p, 0, 0, bottom.Width, 0); };

            var lblModel = new Label { Text = Strings.Get("SkinModel"), ForeColor = ColMuted, BackColor = ColPanel, AutoSize = true, Padding = new Padding(2, 8, 4, 4) };
            // Index 0 is classic and index 1 is slim; UploadSkin and LoadProfile both depend on
            // this order.
            _variant = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 110, BackColor = Color.FromArgb(18, 18, 22), ForeColor = ColText, FlatStyle = FlatStyle.Flat };
            _variant.Items.Add(Strings.Get("SkinClassic"));
            _variant.Items.Add(Strings.Get("SkinSlim"));
            _variant.SelectedIndex = 0;
            var btnUpload = MkBtn(Strings.Get("SkinUpload"), delegate { UploadSkin(); });
            _btnUse = MkBtn(Strings.Get("SkinUseCape"), delegate { UseCape(); });
            _btnReset = MkBtn(Strings.Get("SkinReset"), delegate { ResetSkin(); });
            _btnSave = MkBtn(Strings.Get("SkinSave"), delegate { SaveSkin(); });
            var btnClose = MkBtn(Strings.Get("InstClose"), delegate { Close(); });
            bottom.Controls.Add(lblModel);
            bottom.Controls.Add(_variant);
            bottom.Controls.Add(btnUpload);
            bottom.Controls.Add(_btnUse);
            bottom.Controls.Add(_btnReset);
            bottom.Controls.Add(_btnSave);
            bottom.Controls.Add(btnClose);

            Controls.Add(split);
            Controls.Add(bottom);
            Program.ApplyFormIcon(this);
            // With nothing loaded yet, this leaves Use Cape, Reset and Save disabled.
            UpdateButtons();
        }

        /// <summary>
        /// Columns are name, id and state, and LoadProfile adds sub-items in that order; each row's
        /// Tag holds the cape id, or null for message rows.
        /// </summary>
        private ListView MkList()
        {
            var lv = new ListView
            {
                View = View.Details, FullRowSelect = true, HideSelection = false,
                BackColor = Color.FromArgb(18, 18, 22), ForeColor = ColText, BorderStyle = BorderStyle.FixedSingle,
                UseCompatibleStateImageBehavior = false
            };
            lv.Columns.Add(Strings.Get("SkinColName"), 120);
            lv.Columns.Add(Strings.Get("SkinColDetail"), 90);
            lv.Columns.Add(Strings.Get("SkinColState"), 60);
            return lv;
        }
        /// <summary>
        /// Builds a flat, auto-sized button in the shared palette and wires its click handler.
        /// </summary>
        private Button MkBtn(string text, EventHandler onClick)
        {
            var b = new Button { Text = text, FlatStyle = FlatStyle.Flat, BackColor = Color.FromArgb(42, 42, 50), ForeColor = ColText, AutoSize = true };
            b.FlatAppearance.BorderSize = 1;
            b.FlatAppearance.BorderColor = ColBorder;
            b.FlatAppearance.MouseOverBackColor = Color.FromArgb(54, 54, 64);
            b.Click += onClick;
            return b;
        }

        /// <summary>
        /// Use Cape is enabled only for a row whose Tag is a non-empty id other than "__OF__", so
        /// the "...", error and no-cape rows, whose Tag is null, keep it disabled.
        /// </summary>
        private void UpdateButtons()
        {
            _btnUse.Enabled = false;
            if (_capeList.SelectedItems.Count > 0)
            {
                string id = (string)_capeList.SelectedItems[0].Tag;
                _btnUse.Enabled = !string.IsNullOrEmpty(id) && id != "__OF__";
            }
            // Reset and Save both depend on LoadProfile having found an ACTIVE skin with a URL.
            _btnReset.Enabled = _hasActiveSkin;
            _btnSave.Enabled = _hasActiveSkin;
        }

        /// <summary>
        /// The "__OF__" row shows the cached bitmap at once; any other row downloads its URL on a
        /// pool thread. A failed download or decode is ignored, so the viewer keeps the cape it
        /// had.
        /// </summary>
        private void PreviewCape()
        {
            if (_capeList.SelectedItems.Count == 0) return;
            string id = (string)_capeList.SelectedItems[0].Tag;
            if (id == "__OF__")
            {
                if (_ofCape != null) _viewer.SetCape(_ofCape);
                return;
            }
            if (string.IsNullOrEmpty(id)) return;
            // A row whose id was empty, or whose cape had no URL, has nothing to preview.
            string url; if (!_capeUrls.TryGetValue(id, out url) || string.IsNullOrEmpty(url)) return;
            Task.Run(delegate
            {
                try
                {
                    byte[] data = Http.GetBytesAsync(url).GetAwaiter().GetResult();
                    using (MemoryStream ms = new MemoryStream(data))
                    using (Image img = Image.FromStream(ms))
                    {
                        // The copy is made because an image from Image.FromStream needs its stream
                        // open for its whole life, and the stream is disposed at the end of this
                        // block.
                        Bitmap bmp = new Bitmap(img);
                        SafeInvoke(delegate { _viewer.SetCape(bmp); });
                    }
                }
                catch { }
            });
        }

        /// <summary>
        /// The cape name is the account name, URL-escaped, with ".png" appended. A failed download
        /// or a body that is not an image ends the task quietly, so no row appears in that case.
        /// </summary>
        private void FetchOfCape()
        {
            string url = "http://s.optifine.net/capes/" + Uri.EscapeDataString(_acc.Name) + ".png";
            Task.Run(delegate
            {
                Bitmap bmp;
                byte[] data;
                try { data = Http.GetBytesAsync(url).GetAwaiter().GetResult(); }
                catch { return; }
                try
                {
                    using (MemoryStream ms = new MemoryStream(data))
                    using (Image img = Image.FromStream(ms))
                        bmp = new Bitmap(img);
                }
                catch { return; }
                // LoadProfile posts its list rebuild before calling this method, so the rebuild's
                // Clear has already run by the time this row is added.
                SafeInvoke(delegate
                {
                    if (_ofCape != null) _ofCape.Dispose();
                    _ofCape = bmp;
                    // A single row with a null Tag is a message row such as the no-cape text; it
                    // is dropped so the list shows only real entries. A single real cape keeps its
                    // non-null id Tag and stays.
                    if (_capeList.Items.Count == 1 && _capeList.Items[0].Tag == null)
                        _capeList.Items.RemoveAt(0);
                    ListViewItem it = new ListViewItem("OptiFine") { ForeColor = ColText, Tag = "__OF__" };
                    it.SubItems.Add("OptiFine");
                    it.SubItems.Add("");
                    _capeList.Items.Add(it);
                    UpdateButtons();
                });
            });
        }

        /// <summary>
        /// BeginInvoke only posts the call, so the form can close between posting and running;
        /// IsDisposed is checked again inside, and the listed exceptions from posting to a form
        /// without a live handle are swallowed.
        /// </summary>
        private void SafeInvoke(Action a)
        {
            if (IsDisposed || Disposing) return;
            try { BeginInvoke((MethodInvoker)delegate { if (!IsDisposed) a(); }); }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The "..." placeholder has a null Tag, so the buttons stay disabled while the token
            // and profile load.
            _capeList.Items.Add(new ListViewItem("...") { ForeColor = ColMuted });
            Task.Run(delegate
            {
                // A null result counts as failure: the list then shows only the token-failure
                // message and _token stays null.
                MsaAuth.MsaAccount r = MsaAuth.EnsureAccessToken(_acc);
                if (r == null)
                {
                    SafeInvoke(delegate
                    {
                        _capeList.Items.Clear();
                        _skinLabel.Text = Strings.Get("SkinSkins");
                        _capeList.Items.Add(new ListViewItem(Strings.Get("SkinTokenFail")) { ForeColor = Color.FromArgb(255, 118, 112) });
                    });
                    return;
                }
                _token = r.AccessToken;
                // The refresh token is stored back on the account, and only when it differs.
                if (_acc.Refresh != r.RefreshToken) _acc.Refresh = r.RefreshToken;
                LoadProfile();
            });
        }

        /// <summary>
        /// Runs on a background thread, from OnShown or from Busy, and blocks on each request.
        /// Network and parsing are done here; every control change is posted in a single
        /// SafeInvoke.
        /// </summary>
        private void LoadProfile()
        {
            try
            {
                string body = Http.GetStringAuthAsync(ProfileUrl, _token).GetAwaiter().GetResult();
                Json.SafeDict o = Json.D(Json.Parse(body));
                object[] capes = o != null ? o["capes"] as object[] : null;
                string activeCapeUrl = null;
                string variant = null;
                string activeUrl = null;
                byte[] skinPng = null;
                object[] skins = o != null ? o["skins"] as object[] : null;
                if (skins != null)
                    foreach (object skinObj in skins)
                    {
                        Json.SafeDict sk = Json.D(skinObj);
                        if (sk == null) continue;
                        // Only the first skin whose state is ACTIVE is used; its variant defaults
                        // to "classic" when missing.
                        if (sk["state"] as string != "ACTIVE") continue;
                        variant = sk["variant"] as string ?? "classic";
                        activeUrl = sk["url"] as string;
                        // A failed skin download leaves skinPng null, so the viewer keeps its old
                        // image while the URL and label still update.
                        if (!string.IsNullOrEmpty(activeUrl))
                            try { skinPng = Http.GetBytesAsync(activeUrl).GetAwaiter().GetResult(); }
                            catch { }
                        break;
                    }
                SafeInvoke(delegate
                {
                    if (skinPng != null)
                    {
                        using (MemoryStream ms = new MemoryStream(skinPng))
                        using (Image img = Image.FromStream(ms))
                        {
                            if (_lastSkinImg != null) _lastSkinImg.Dispose();
                            _lastSkinImg = new Bitmap(img);
                        }
                        _officialSlim = string.Equals(variant, "slim", StringComparison.OrdinalIgnoreCase);
                        // Normalises the case of the variant, for example "SLIM" becomes "slim",
                        // so the exact comparison below selects index 1.
                        variant = _officialSlim ? "slim" : "classic";
                        _viewer.SetSkin(_lastSkinImg, _officialSlim);
                    }
                    // The variant suffix appears only when an active skin was found, since variant
                    // stays null otherwise.
                    _skinLabel.Text = Strings.Get("SkinSkins") + (string.IsNullOrEmpty(variant) ? "" : " (" + variant + ")");
                    _variant.SelectedIndex = variant == "slim" ? 1 : 0;
                    _activeSkinUrl = activeUrl;
                    _hasActiveSkin = !string.IsNullOrEmpty(activeUrl);
                    // The cape rows and the id map are rebuilt from scratch so they match the
                    // latest response.
                    _capeList.Items.Clear();
                    _capeUrls.Clear();
                    if (capes != null)
                        foreach (object o2 in capes)
                        {
                            Json.SafeDict c = Json.D(o2);
                            if (c == null) continue;
                            string id = c["id"] as string ?? "";
                            string url = c["url"] as string;
                            bool active = c["state"] as string == "ACTIVE";
                            // An empty id is not mapped, so its row can neither preview nor be
                            // used.
                            if (!string.IsNullOrEmpty(id)) _capeUrls[id] = url;
                            // If more than one cape is ACTIVE, the last one in the array is the
                            // one drawn.
                            if (active) activeCapeUrl = url;
                            ListViewItem it = new ListViewItem(c["alias"] as string ?? "?") { ForeColor = ColText, Tag = id };
                            it.SubItems.Add(id);
                            it.SubItems.Add(active ? "✓" : "");
                            if (active) it.UseItemStyleForSubItems = false;
                            _capeList.Items.Add(it);
                        }
                    // The no-cape message has a null Tag, which FetchOfCape may later remove.
                    if (_capeList.Items.Count == 0)
                        _capeList.Items.Add(new ListViewItem(Strings.Get("SkinNoCape")) { ForeColor = ColMuted });
                    UpdateButtons();

                    // The URL is copied to a local so the pool task reads a fixed value; a failed
                    // download leaves the viewer's current cape.
                    if (!string.IsNullOrEmpty(activeCapeUrl))
                    {
                        string capeUrl = activeCapeUrl;
                        Task.Run(delegate
                        {
                            try
                            {
                                byte[] data = Http.GetBytesAsync(capeUrl).GetAwaiter().GetResult();
                                using (MemoryStream ms = new MemoryStream(data))
                                using (Image img = Image.FromStream(ms))
                                {
                                    Bitmap bmp = new Bitmap(img);
                                    SafeInvoke(delegate { _viewer.SetCape(bmp); });
                                }
                            }
                            catch { }
                        });
                    }
                });
                // Called from the background thread after the UI post; it starts its own task, so
                // this method returns without waiting for it.
                FetchOfCape();
            }
            catch (Exception ex)
            {
                // Only failures raised on this thread land here; the posted UI delegate runs later
                // on the UI thread, outside this try.
                SafeInvoke(delegate { _capeList.Items.Clear(); _capeList.Items.Add(new ListViewItem(ex.Message) { ForeColor = Color.FromArgb(255, 118, 112) }); });
            }
        }

        /// <summary>
        /// Pending SafeInvoke delegates check IsDisposed, so after closing they will not touch
        /// these released bitmaps.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (_lastSkinImg != null) _lastSkinImg.Dispose();
            _lastSkinImg = null;
            if (_ofCape != null) _ofCape.Dispose();
            _ofCape = null;
        }
        /// <summary>
        /// Calls step with "..." at once, then runs work on a pool thread. An errorMessage field in
        /// the JSON response becomes a warning; otherwise okMsg is logged if both it and
        /// Program.StaticLog are set. The profile reloads on success and on failure alike.
        /// </summary>
        private void Busy(Action<string> step, Func<Task<string>> work, string okMsg)
        {
            step("...");
            Task.Run(delegate
            {
                try
                {
                    string resp = work().GetAwaiter().GetResult();
                    Json.SafeDict o = Json.D(Json.Parse(resp));
                    if (o != null && o["errorMessage"] != null)
                        SafeInvoke(delegate { Warn(Strings.F("SkinFail", Json.S(o["errorMessage"]))); });
                    else if (okMsg != null) Program.StaticLog?.Invoke(okMsg);
                    LoadProfile();
                }
                catch (Exception ex)
                {
                    SafeInvoke(delegate { Warn(Strings.F("SkinFail", ex.Message)); });
                    LoadProfile();
                }
            });
        }

        /// <summary>
        /// Shows a modal warning owned by this form; callers reach it through SafeInvoke from
        /// background threads.
        /// </summary>
        private void Warn(string msg)
        {
            MessageBox.Show(this, msg, Strings.Get("Err"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Posts the chosen PNG with a "variant" form field taken from the combo box: index 1 sends
        /// "slim", any other index sends "classic".
        /// </summary>
        private void UploadSkin()
        {
            if (_token == null) return;
            string file;
            using (OpenFileDialog dlg = new OpenFileDialog { Title = Strings.Get("SkinUpload"), Filter = "PNG|*.png", CheckFileExists = true })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                file = dlg.FileName;
            }
            // The variant is read here on the UI thread, before the background work starts.
            string variant = _variant.SelectedIndex == 1 ? "slim" : "classic";
            Busy(delegate { }, delegate
            {
                return Http.PostMultipartAsync("https://api.minecraftservices.com/minecraft/profile/skins",
                    _token, new Dictionary<string, string> { { "variant", variant } }, file);
            }, Strings.F("SkinUploadOk", Path.GetFileName(file)));
        }

        /// <summary>
        /// Sends the selected cape id as the active cape; the "__OF__" row shows an info message
        /// instead of sending a request.
        /// </summary>
        private void UseCape()
        {
            if (_token == null || _capeList.SelectedItems.Count == 0) return;
            string capeId = (string)_capeList.SelectedItems[0].Tag;
            if (capeId == "__OF__") { Warn(Strings.Get("SkinOfInfo")); return; }
            if (string.IsNullOrEmpty(capeId)) return;
            Busy(delegate { }, delegate
            {
                return Http.PutJsonAsync("https://api.minecraftservices.com/minecraft/profile/capes/active",
                    "{\"capeId\":\"" + capeId + "\"}", _token);
            }, Strings.Get("SkinCapeOk"));
        }

        /// <summary>
        /// Sends an authorised DELETE for the active skin, then Busy reloads the profile to show
        /// the result.
        /// </summary>
        private void ResetSkin()
        {
            if (_token == null) return;
            Busy(delegate { }, delegate
            {
                return Http.DeleteAuthAsync("https://api.minecraftservices.com/minecraft/profile/skins/active", _token);
            }, Strings.Get("SkinResetOk"));
        }
        /// <summary>
        /// Downloads the active skin from the URL stored at the last profile load; the suggested
        /// file name is the account name plus "_skin.png".
        /// </summary>
        private void SaveSkin()
        {
            if (_token == null) return;
            string url = _activeSkinUrl;
            if (string.IsNullOrEmpty(url)) { Warn(Strings.Get("SkinNone")); return; }
            using (SaveFileDialog dlg = new SaveFileDialog { Title = Strings.Get("SkinSave"), FileName = _acc.Name + "_skin.png", Filter = "PNG|*.png" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                Busy(delegate { }, delegate
                {
                    // A failed or false download is rethrown as an exception, so it produces a
                    // warning. Success maps to an empty string, and okMsg is null, so nothing is logged.
                    return Http.DownloadFileAsync(url, dlg.FileName, null, null, null, null).ContinueWith(delegate(Task<bool> t) { if (!t.GetAwaiter().GetResult()) throw new IOException(dlg.FileName); return ""; });
                }, null);
            }
        }
    }
}
