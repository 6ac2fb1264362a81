using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaldeVan
{
    internal static class Program
    {
        /// <summary>Appends a line to the main window's log; set by the main window, null before it opens.</summary>
        public static Action<string> StaticLog;

        /// <summary>The icon of the program's own executable; null where it can't be read.</summary>
        static readonly Icon AppIcon = ExeIcon();

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Config cfg = Config.Load();
            Strings.SetLang(cfg.Lang);
            Application.Run(new MainForm(cfg));
        }

        static Icon ExeIcon()
        {
            try { return Icon.ExtractAssociatedIcon(Application.ExecutablePath); }
            catch { return null; }
        }

        public static void ApplyFormIcon(Form f)
        {
            if (AppIcon != null) f.Icon = AppIcon;
        }
    }
}
