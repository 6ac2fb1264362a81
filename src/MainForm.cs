/*
 * The main window: a menu strip for accounts, downloads and options over a read-only, timestamped
 * log. The menus are built from the settings and the current language, and are rebuilt whenever an
 * account is added or the language changes. Each menu entry opens a modal dialog (Microsoft
 * sign-in, an account's skins, a mod search), and what those dialogs change is written back into
 * the shared Config and saved. Log is also handed to Program.StaticLog so code outside the form
 * can append to it, from any thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CaldeVan
{
    // 主窗口：菜单栏（账户 / 下载 / 选项）+ 只读日志
    internal sealed class MainForm : Form
    {
        private static readonly Color ColBg = Color.FromArgb(23, 23, 27), ColText = Color.FromArgb(232, 232, 232);

        /// <summary>Each search item: its menu key, the ModDialog type and the folder under the game folder.</summary>
        private static readonly string[][] Searches =
        {
            new[] { "MnuModSearch", "mod", "mods" }, new[] { "MnuMpSearch", "modpack", "modpacks" },
            new[] { "MnuRpSearch", "resourcepack", "resourcepacks" }, new[] { "MnuShSearch", "shader", "shaderpacks" },
        };

        private readonly Config _cfg;
        private readonly MenuStrip _menu = new MenuStrip();
        private readonly TextBox _log;

        public MainForm(Config cfg)
        {
            _cfg = cfg;
            Text = Strings.Get("Title");
            Font = new Font("Segoe UI", 9f);
            ClientSize = new Size(720, 420);
            BackColor = ColBg; ForeColor = ColText;
            _log = new TextBox
            {
                Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical,
                BackColor = Color.FromArgb(18, 18, 22), ForeColor = ColText, BorderStyle = BorderStyle.None
            };
            // The log is added first so the menu strip docks above it.
            Controls.Add(_log); Controls.Add(_menu);
            // Making this the form's main menu lets Alt and the & mnemonics in the item texts
            // reach it; the tests also read the menus through this property.
            MainMenuStrip = _menu;
            Program.ApplyFormIcon(this);
            BuildMenu();
            // Program.StaticLog stays null until this point, so nothing can log through it before
            // the window exists.
            Program.StaticLog = Log;
            Log(Strings.F("MsgStart", Application.ProductVersion));
        }

        /// <summary>Safe from any thread: a call off the UI thread is posted to it.</summary>
        public void Log(string s)
        {
            // Lines that arrive after the window is closed and disposed are dropped instead of
            // touching a dead control.
            if (IsDisposed) return;
            // BeginInvoke queues the call and returns at once, so a worker thread that logs never
            // waits for the UI.
            if (InvokeRequired) { BeginInvoke(new Action<string>(Log), s); return; }
            _log.AppendText("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + s + Environment.NewLine);
        }

        /// <summary>Rebuilt after sign-in and after a language change.</summary>
        private void BuildMenu()
        {
            // Clearing first lets the menu be rebuilt in place without duplicating entries.
            _menu.Items.Clear();
            var acc = new ToolStripMenuItem(Strings.Get("MnuAccount"));
            // The add entry and the separator always come first, so account entries start at index
            // 2.
            acc.DropDownItems.Add(Strings.Get("AccAddMsa"), null, delegate { AddMsa(); });
            acc.DropDownItems.Add(new ToolStripSeparator());
            foreach (Account a in _cfg.Accounts)
            {
                var item = new ToolStripMenuItem(a.Name);
                // The foreach variable is a new one on each pass, so every account's handler opens
                // its own account.
                item.DropDownItems.Add(Strings.Get("AccCfg"), null, delegate { OpenSkins(a); });
                acc.DropDownItems.Add(item);
            }
            if (_cfg.Accounts.Count == 0)
                acc.DropDownItems.Add(new ToolStripMenuItem(Strings.Get("MnuNoAccount")) { Enabled = false });

            var mods = new ToolStripMenuItem(Strings.Get("MnuDlMod"));
            foreach (string[] s in Searches)
                mods.DropDownItems.Add(Strings.Get(s[0]), null, delegate { OpenSearch(s[1], s[2]); });
            var dl = new ToolStripMenuItem(Strings.Get("MnuDownload"));
            dl.DropDownItems.Add(mods);

            var lang = new ToolStripMenuItem(Strings.Get("MnuLang"));
            for (int i = 0; i < Strings.LangNames.Length; i++)
            {
                // The code is copied to a local because the loop's i is a single variable shared
                // by every handler; capturing i would give each handler the value it has after the
                // loop, which is past the end of the array.
                string code = Strings.LangCodes[i];
                // The entry is ticked when its index equals Strings.Lang, so LangNames, LangCodes
                // and that index must all follow the same order.
                lang.DropDownItems.Add(new ToolStripMenuItem(Strings.LangNames[i], null, delegate { SetLang(code); }) { Checked = i == Strings.Lang });
            }
            var opt = new ToolStripMenuItem(Strings.Get("MnuOpt"));
            opt.DropDownItems.Add(lang);

            _menu.Items.AddRange(new ToolStripItem[] { acc, dl, opt });
        }

        private void AddMsa()
        {
            using (var f = new MsaLoginForm())
            {
                // OnDone comes from the sign-in worker thread.
                f.OnDone = (msa, err) => BeginInvoke(new MethodInvoker(delegate { MsaDone(msa, err); }));
                // ShowDialog blocks here until the sign-in dialog closes; the result is posted
                // onto this form's thread and may be handled only after the dialog has gone.
                f.ShowDialog(this);
            }
        }

        /// <summary>Adds the account, or updates the one of the same name, and saves.</summary>
        private void MsaDone(MsaAuth.MsaAccount msa, string err)
        {
            // A null account means the sign-in failed; only the error is logged and the settings
            // are left as they were.
            if (msa == null) { Log(Strings.F("MsgMsaFail", err)); return; }
            // Names are matched without regard to case, so signing in again as "steve" updates the
            // saved "Steve" entry, giving it the new tokens and the new spelling, instead of
            // adding a second one.
            Account a = _cfg.Accounts.Find(x => string.Equals(x.Name, msa.Name, StringComparison.OrdinalIgnoreCase));
            if (a == null) _cfg.Accounts.Add(a = new Account());
            a.Name = msa.Name; a.Uuid = msa.Uuid; a.Refresh = msa.RefreshToken;
            _cfg.Save();
            BuildMenu();
            Log(Strings.F("MsgMsaOk", msa.Name));
        }

        private void OpenSkins(Account a)
        {
            // The token is noted before the dialog opens so the settings are saved only when the
            // dialog has replaced it.
            string refresh = a.Refresh;
            using (var d = new SkinDialog(a)) d.ShowDialog(this);
            // The dialog keeps a refreshed token in the account.
            if (a.Refresh != refresh) _cfg.Save();
        }

        private void OpenSearch(string type, string folder)
        {
            var versions = new List<string>();
            // Every subfolder of versions counts as an installed version under its folder name; a
            // missing folder gives an empty list.
            string verDir = Path.Combine(_cfg.GameDir, "versions");
            if (Directory.Exists(verDir))
                foreach (string d in Directory.GetDirectories(verDir)) versions.Add(Path.GetFileName(d));
            // No version is current here: "" matches no item (IndexOf throws on null), so the combo starts at "any".
            using (var d = new ModDialog(_cfg, versions, "", Path.Combine(_cfg.GameDir, folder), type))
            {
                // Messages from the dialog go into this window's log.
                d.OnLog = Log;
                d.ShowDialog(this);
            }
        }

        private void SetLang(string code)
        {
            // The language is switched first, so the title and the rebuilt menus read their text
            // in the new language.
            Strings.SetLang(code);
            _cfg.Lang = code;
            _cfg.Save();
            Text = Strings.Get("Title");
            BuildMenu();
            Log(Strings.Get("MsgLangChanged"));
        }
    }
}
