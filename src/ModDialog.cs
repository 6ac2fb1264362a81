/*
 * Shows a dialog that searches one content kind (mods, modpacks, resource packs or shaders) on
 * Modrinth or CurseForge through ModSource, and saves a chosen file into a folder. DoSearch fills
 * the list and _hits in the same order. Selecting a row runs LoadFiles, which fills the file combo
 * and _files, and Download then reads the file at the combo's index. Network calls run on the
 * thread pool, and after each await the code checks IsDisposed before it touches any control.
 * DoSearch and LoadFiles share _fileReq, so only the latest file request may update the combo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CaldeVan
{
    // 搜索并下载 Mod / 整合包 / 资源包 / 光影（类型由 type 决定），走 ModSource（Modrinth 与 CurseForge 均可）
    internal sealed class ModDialog : Form
    {
        /// <summary>
        /// Dark palette shared by the form, panels, borders and text; ColMuted marks placeholder
        /// rows and the path label.
        /// </summary>
        private static readonly Color ColBg = Color.FromArgb(23, 23, 27), ColPanel = Color.FromArgb(31, 31, 36),
            ColBorder = Color.FromArgb(46, 46, 54), ColText = Color.FromArgb(232, 232, 232), ColMuted = Color.FromArgb(154, 154, 165);

        /// <summary>
        /// Receives every status message that SetStatus shows; while it is null, messages appear
        /// only in the dialog.
        /// </summary>
        public Action<string> OnLog;
        private readonly ComboBox _srcCombo, _mcCombo, _loaderCombo, _fileCombo;
        private readonly TextBox _qBox;
        private readonly Button _btnSearch, _btnDl;
        private readonly ListView _list;
        private readonly Label _status;
        /// <summary>
        /// _hits holds the last search result in the same order as the list rows, so a row's Index
        /// picks its hit; once files are loaded, _files likewise matches the file combo's items one
        /// to one.
        /// </summary>
        private List<ModSource.ModHit> _hits;
        private List<ModSource.ModFile> _files;
        private int _fileReq;                   // raised by each file request and each search
        /// <summary>
        /// Target folder for downloads; BrowseDir may replace it, which affects only later
        /// downloads.
        /// </summary>
        private string _modsDir;
        private readonly Label _pathLabel;
        private readonly string _type;          // mod / modpack / resourcepack / shader
        private readonly bool _useLoader;       // 加载器筛选仅 Mod / 整合包有意义

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

        /// <summary>
        /// type selects the title, what ModSource searches and whether the loader filter is used; a
        /// null type is treated as "mod".
        /// </summary>
        public ModDialog(Config cfg, List<string> mcVersions, string currentMc, string modsDir, string type)
        {
            _modsDir = modsDir;
            _type = type ?? "mod";
            _useLoader = (_type == "mod" || _type == "modpack");
            Text = Strings.Get(_type == "modpack" ? "MpDlgTitle" : _type == "resourcepack" ? "RpDlgTitle" : _type == "shader" ? "ShDlgTitle" : "ModDlgTitle");
            Font = new Font("Segoe UI", 9f);
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(700, 470);
            MinimumSize = new Size(560, 380);
            BackColor = ColBg; ForeColor = ColText;

            // ---- 顶栏 ----
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 40, FlowDirection = FlowDirection.LeftToRight, BackColor = ColPanel, Padding = new Padding(8, 7, 8, 0) };
            // Draws a one-pixel separator along the bottom edge of the top bar.
            top.Paint += (s, e) => { using (var pen = new Pen(ColBorder)) { e.Graphics.DrawLine(pen, 0, top.Height - 1, top.Width, top.Height - 1); } };

            _srcCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 100, FlatStyle = FlatStyle.Flat,
                                       BackColor = Color.FromArgb(18, 18, 22), ForeColor = ColText };
            _srcCombo.Items.Add("Modrinth"); _srcCombo.Items.Add("CurseForge"); _srcCombo.SelectedIndex = 0;

            _qBox = new TextBox { Width = 180, BorderStyle = BorderStyle.FixedSingle,
                                  BackColor = Color.FromArgb(18, 18, 22), ForeColor = ColText };
            // 占位提示（EM_SETCUEBANNER），失焦也可见（灰色）
            // Where user32.dll or its SendMessage is missing (Mono), the box just has no hint.
            try { SendMessage(_qBox.Handle, 0x1501, (IntPtr)1, Strings.Get("ModQHint")); } catch (TypeLoadException) { }
            // SuppressKeyPress stops the Enter key from beeping in the single-line box.
            // While a search runs Search is disabled, and Enter starts none either.
            _qBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; if (_btnSearch.Enabled) DoSearch(); } };

            _mcCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 96, FlatStyle = FlatStyle.Flat,
                                      BackColor = Color.FromArgb(18, 18, 22), ForeColor = ColText };
            _mcCombo.Items.Add(Strings.Get("ModAny"));
            foreach (var v in mcVersions) _mcCombo.Items.Add(v);
            // IndexOf returns -1 when currentMc is not among mcVersions, and Math.Max turns that
            // into 0, the "any version" entry.
            _mcCombo.SelectedIndex = Math.Max(0, _mcCombo.Items.IndexOf(currentMc));

            // 加载器筛选：仅 Mod / 整合包有意义；其他类型禁用
            _loaderCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 84, FlatStyle = FlatStyle.Flat,
                                          BackColor = Color.FromArgb(18, 18, 22), ForeColor = ColText };
            foreach (var l in new[] { "ModAny", "LdrFabric", "LdrForge", "LdrQuilt", "LdrNeoForge" }) _loaderCombo.Items.Add(Strings.Get(l));
            _loaderCombo.SelectedIndex = 0;
            // A disabled loader combo stays at index 0, so SelLoader yields null for these types
            // and no loader filter is sent.
            if (!_useLoader) _loaderCombo.Enabled = false;

            _btnSearch = MkBtn(Strings.Get("ModBtnSearch"), (a, b) => DoSearch());
            top.Controls.Add(_srcCombo); top.Controls.Add(Pad(6)); top.Controls.Add(_qBox); top.Controls.Add(Pad(6));
            top.Controls.Add(_mcCombo); top.Controls.Add(Pad(6)); top.Controls.Add(_loaderCombo); top.Controls.Add(Pad(6));
            top.Controls.Add(_btnSearch);

            // ---- 结果列表 ----
            _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false,
                                   HideSelection = false, BackColor = Color.FromArgb(18, 18, 22), ForeColor = ColText, BorderStyle = BorderStyle.None };
            _list.Columns.Add(Strings.Get("ModColName"), 220); _list.Columns.Add(Strings.Get("ModColAuthor"), 90);
            _list.Columns.Add(Strings.Get("ModColDl"), 70); _list.Columns.Add(Strings.Get("ModColDesc"), 260);
            // Each change of selection, including losing it, starts a new file request.
            _list.SelectedIndexChanged += (a, b) => LoadFiles();
            _list.Resize += (a, b) => ResizeList();

            // ---- 底栏 ----
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 108, BackColor = ColPanel, Padding = new Padding(8, 6, 8, 8) };
            // Draws a one-pixel separator along the top edge of the bottom bar.
            bottom.Paint += (s, e) => { using (var pen = new Pen(ColBorder)) { e.Graphics.DrawLine(pen, 0, 0, bottom.Width, 0); } };

            _btnDl = MkBtn(Strings.Get("ModBtnDl"), (a, b) => DoDownload());
            _btnDl.Enabled = false;
            // Bottom-bar positions are computed from the panel's width at construction; the
            // anchors then keep their margins as the docked panel is resized.
            _fileCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                                        Width = bottom.Width - 16, FlatStyle = FlatStyle.Flat,
                                        BackColor = Color.FromArgb(18, 18, 22), ForeColor = ColText,
                                        Location = new Point(8, 8) };

            _pathLabel = new Label { Text = Strings.F("ModDlTo", _modsDir), ForeColor = ColMuted, AutoSize = false,
                                     Size = new Size(bottom.Width - _btnDl.Width - 24, 26), Location = new Point(8, 42),
                                     Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, TextAlign = ContentAlignment.MiddleLeft };
            Button btnBrowse = MkBtn(Strings.Get("ModBtnBrowse"), (a, b) => BrowseDir());
            btnBrowse.Location = new Point(bottom.Width - btnBrowse.Width - 8, 42);
            btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            _status = new Label { Text = "", ForeColor = ColText, AutoSize = false,
                                  Size = new Size(bottom.Width - _btnDl.Width - 24, 28), Location = new Point(8, 74),
                                  Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            _btnDl.Location = new Point(bottom.Width - _btnDl.Width - 8, 74);
            _btnDl.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            bottom.Controls.Add(_fileCombo); bottom.Controls.Add(_btnDl); bottom.Controls.Add(_pathLabel);
            bottom.Controls.Add(btnBrowse); bottom.Controls.Add(_status);

            // The Fill-docked list is added before the docked bars so that the bars claim their
            // edges first and the list fills the space left between them.
            Controls.Add(_list); Controls.Add(top); Controls.Add(bottom);
            Program.ApplyFormIcon(this);
            // Sizes the description column once before the first Resize event.
            ResizeList();
        }

        private Control Pad(int w) { return new Panel { Width = w, Height = 1, BackColor = ColPanel }; }
        /// <summary>
        /// Gives the last column whatever width the three fixed columns (220, 90, 70) and 2 pixels
        /// leave; with a client width of 700 it gets 318. Nothing changes until all four columns
        /// exist.
        /// </summary>
        private void ResizeList() { if (_list.Columns.Count == 4) _list.Columns[3].Width = _list.ClientSize.Width - 220 - 90 - 70 - 2; }

        private Button MkBtn(string text, EventHandler onClick)
        {
            var b = new Button { Text = text, FlatStyle = FlatStyle.Flat, BackColor = Color.FromArgb(42, 42, 50), ForeColor = ColText, Width = 84 };
            b.FlatAppearance.BorderSize = 1; b.FlatAppearance.BorderColor = ColBorder;
            b.FlatAppearance.MouseOverBackColor = Color.FromArgb(54, 54, 64);
            b.Click += onClick;
            return b;
        }

        /// <summary>
        /// Index 1 is CurseForge, as added in the constructor; any other index means Modrinth.
        /// </summary>
        private string SelSrc() { return _srcCombo.SelectedIndex == 1 ? "curseforge" : "modrinth"; }
        /// <summary>
        /// Index 0 is the "any" entry, returned as null so that no version filter is sent.
        /// </summary>
        private string SelMc() { return _mcCombo.SelectedIndex > 0 ? (_mcCombo.SelectedItem as string) : null; }
        private string SelLoader()
        {
            if (_loaderCombo.SelectedIndex <= 0) return null; // ModAny
            // Positions follow the combo's item order: Fabric, Forge, Quilt, NeoForge.
            return new[] { null, "fabric", "forge", "quilt", "neoforge" }[_loaderCombo.SelectedIndex];
        }

        /// <summary>
        /// Search and Download stay disabled while the request runs; Search comes back when it
        /// returns, Download only when LoadFiles has filled the file list.
        /// </summary>
        private async void DoSearch()
        {
            _btnSearch.Enabled = false; _btnDl.Enabled = false;
            // The file list is reset because it belonged to the previous result set, and a file
            // request still running is dropped.
            _fileReq++; _fileCombo.Items.Clear(); _fileCombo.Items.Add(Strings.Get("ModFilesPick")); _fileCombo.SelectedIndex = 0;
            _list.Items.Clear(); _list.Items.Add(new ListViewItem(Strings.Get("ModSearching")) { ForeColor = ColMuted });
            // Filters are read before the await, so changes made while the request runs don't
            // affect it.
            string src = SelSrc(), q = _qBox.Text.Trim(), mc = SelMc(), ld = _useLoader ? SelLoader() : null;
            List<ModSource.ModHit> hits = null; string err = null;
            try { hits = await Task.Run(() => ModSource.Search(_type, src, q, mc, ld)); } catch (Exception ex) { err = ex.Message; }
            // The dialog may have been closed during the await, and touching its disposed controls
            // would throw.
            if (IsDisposed) return;
            _btnSearch.Enabled = true;
            // _hits is replaced even on failure, so placeholder rows never index hits from an
            // earlier search.
            _list.Items.Clear(); _hits = hits;
            if (err != null) { _list.Items.Add(new ListViewItem(Strings.F("ModSearchFail", err)) { ForeColor = Color.FromArgb(224, 96, 96) }); return; }
            if (hits == null || hits.Count == 0) { _list.Items.Add(new ListViewItem(Strings.Get("ModSearchEmpty")) { ForeColor = ColMuted }); return; }
            foreach (var h in hits)
                _list.Items.Add(new ListViewItem(new[] { h.Name, h.Author ?? "", h.Downloads ?? "", h.Desc ?? "" }));
        }

        private async void LoadFiles()
        {
            // Taking a new request number first makes any older LoadFiles still awaiting discard
            // its reply.
            int req = ++_fileReq; _btnDl.Enabled = false; _fileCombo.Items.Clear();
            int idx = _list.SelectedItems.Count > 0 ? _list.SelectedItems[0].Index : -1;
            // On an error or empty result the only row is a placeholder and _hits is null or
            // empty, so the bounds check leaves sel null and nothing is loaded.
            ModSource.ModHit sel = (_hits != null && idx >= 0 && idx < _hits.Count) ? _hits[idx] : null;
            if (sel == null) return;
            _fileCombo.Items.Add(Strings.Get("ModFilesLoading")); _fileCombo.SelectedIndex = 0;
            string src = SelSrc(), mc = SelMc(), ld = SelLoader();
            List<ModSource.ModFile> files = null; string err = null;
            try { files = await Task.Run(() => ModSource.Files(_type, src, sel.Id, mc, ld)); } catch (Exception ex) { err = ex.Message; }
            // A reply to an older selection or search is dropped, so it cannot overwrite the
            // files of a newer one.
            if (IsDisposed || req != _fileReq) return;
            _files = files; _fileCombo.Items.Clear();
            if (err != null) { _fileCombo.Items.Add(Strings.F("ModFilesFail", err)); _fileCombo.SelectedIndex = 0; return; }
            if (files == null || files.Count == 0) { _fileCombo.Items.Add(Strings.Get("ModFilesEmpty")); _fileCombo.SelectedIndex = 0; return; }
            foreach (var f in files) _fileCombo.Items.Add(f.Name);
            // Download is enabled only here, where the combo's indexes match _files one to one.
            _fileCombo.SelectedIndex = 0; _btnDl.Enabled = true;
        }

        // 下载到所选目录；扩展名不是 .jar/.zip/.mrpack/.litemod 时补 .jar
        private async void DoDownload()
        {
            // With no files loaded, _files is null or empty and the index check fails, so a
            // placeholder entry is never downloaded.
            if (_files == null || _fileCombo.SelectedIndex < 0 || _fileCombo.SelectedIndex >= _files.Count) return;
            var f = _files[_fileCombo.SelectedIndex];
            // The file name is the URL's last path segment, unescaped; for example
            // ".../Some%20Mod-1.2.jar" becomes "Some Mod-1.2.jar".
            string name = Uri.UnescapeDataString(f.Url.Substring(f.Url.LastIndexOf('/') + 1));
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            string ext = Path.GetExtension(name).ToLowerInvariant();
            // Other extensions are replaced, and a name without one gets .jar: "pack.txt" becomes
            // "pack.jar" and "file" becomes "file.jar".
            if (ext != ".jar" && ext != ".zip" && ext != ".mrpack" && ext != ".litemod")
                name = Path.GetFileNameWithoutExtension(name) + ".jar";
            string dest = Path.Combine(_modsDir, name);
            _btnDl.Enabled = false;
            try
            {
                // An existing file is never overwritten; the early return still passes through
                // finally, which re-enables the button.
                if (File.Exists(dest)) { SetStatus(Strings.F("ModDlHave", Path.GetFileName(dest))); return; }
                SetStatus(Strings.F("ModDlNow", Path.GetFileName(dest)));
                // The download is waited on from a thread-pool thread, so the UI stays responsive;
                // a failure lands in the catch and is shown as status.
                await Task.Run(() => Http.DownloadFileAsync(f.Url, dest, null, null, null, null).GetAwaiter().GetResult());
                SetStatus(Strings.F("ModDlOk", Path.GetFileName(dest)));
            }
            catch (Exception ex) { SetStatus(Strings.F("ModDlFail", ex.Message)); }
            finally { if (!IsDisposed) _btnDl.Enabled = true; }
        }

        /// <summary>
        /// Every status shown is also passed to OnLog when one is set, and the handler is copied to
        /// a local before the check and call. After disposal nothing is shown or logged.
        /// </summary>
        private void SetStatus(string s) { if (IsDisposed) return; _status.Text = s; var log = OnLog; if (log != null) log(s); }

        private void BrowseDir()
        {
            using (var d = new FolderBrowserDialog())
            {
                d.ShowNewFolderButton = true;
                // The picker starts at the current folder only when that folder exists; any error
                // from the check is ignored.
                try { if (Directory.Exists(_modsDir)) d.SelectedPath = _modsDir; } catch { }
                if (d.ShowDialog(this) != DialogResult.OK) return;
                // Cancelling returns above, leaving the folder and label unchanged.
                _modsDir = d.SelectedPath;
                _pathLabel.Text = Strings.F("ModDlTo", _modsDir);
            }
        }
    }
}
