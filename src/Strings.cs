/*
 * Maps string keys to user-facing text in three languages and fills in arguments. The static table
 * T holds one string array per key, with columns in the same order as LangCodes, and the shared
 * static Lang picks the column for every lookup. SetLang therefore changes what all later Get and
 * F calls return at once. F builds on Get: it fetches the template in the current language and
 * tries standard composite formatting. If that throws a FormatException, F runs its own
 * left-to-right substitution, so a mismatched template still yields readable text. Unknown keys
 * come back as the key itself rather than failing.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CaldeVan
{
    /// <summary>
    /// UI 字符串表 — 中 / 英 / 日（ja）对照。命名方式：MnuXxx / StatusYyy 等。
    ///
    /// 取词：Strings.Get("MnuGame")。带参：Strings.F("X", a, b, c...) → 用 {0}{1}{2} 模式。
    /// Lang 索引：0=中 / 1=英 / 2=日 — 对应 LangCodes 数组（"zh" / "en" / "ja"）。
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// Get reads this value on every lookup, at call time. Strings that were fetched earlier
        /// and kept elsewhere do not change when the value changes; they have to be fetched again.
        /// The value starts at 0, so all text is Chinese until SetLang is called. Get uses it
        /// directly as an array index. A value written here outside 0–2, bypassing SetLang, makes
        /// every found key throw IndexOutOfRangeException. Routing changes through SetLang keeps
        /// the value in range.
        /// </summary>
        public static int Lang; // 0 中, 1 英, 2 日（与 LangCodes 同序）

        /// <summary>
        /// Selects the active language column from a code such as "en" or "ja". A code that does
        /// not exactly match an entry in LangCodes falls back to Chinese instead of throwing. A
        /// stored or user-supplied setting can therefore be passed straight in without validating
        /// it first. Calling it again with the same code is harmless and just rewrites the same
        /// index.
        /// </summary>
        public static void SetLang(string code)
        {
            // A null code is replaced by "zh" before the search, so SetLang(null) selects Chinese.
            // Array.IndexOf compares strings with ordinary equality, which is case-sensitive and
            // ignores culture. For example, "EN", "en-US" and " en" are not found and give -1,
            // which the next line turns into Chinese.
            int idx = Array.IndexOf(LangCodes, code ?? "zh");
            // Maps the not-found result to Chinese: -1 becomes 0, so SetLang("fr") sets Lang to 0.
            // A found index is already 0, 1 or 2, because LangCodes has three entries. That keeps
            // Lang within the columns the table rows provide.
            Lang = idx < 0 ? 0 : idx;
        }

        /// <summary>
        /// Returns the text for key in the current language. A missing key returns the key string
        /// itself: Get("MnuGmae") returns "MnuGmae". An untranslated or mistyped key therefore
        /// shows up visibly on screen instead of throwing. A null key is different: it reaches
        /// Dictionary.TryGetValue, which throws ArgumentNullException. Lookups are exact and
        /// case-sensitive, because the dictionary is built with the default string comparer.
        /// </summary>
        public static string Get(string key)
        {
            string[] v;
            // The column chosen is v[Lang]. For example, with Lang = 1, Get("MnuExit") yields
            // "Exit", and with Lang = 2 it yields "終了". This depends on every row having at least
            // Lang + 1 elements. A row shorter than three strings would throw
            // IndexOutOfRangeException only while its missing language is active, so the problem
            // would stay hidden in the other languages.
            return T.TryGetValue(key, out v) ? v[Lang] : key;
        }

        /// <summary>带格式化参数的取词：F("MsgVerSet", ver)。</summary>
        public static string F(string key, params object[] args)
        {
            // The template comes from Get, so a missing key still goes through formatting: the key
            // string itself becomes the template. A key without braces passes through
            // string.Format unchanged. A template with no placeholders, such as "Ready", also
            // passes through unchanged, whatever arguments are supplied.
            string fmt = Get(key);
            // This is the normal path: standard composite formatting. It honours explicit indexes,
            // repeated or reordered placeholders and format specifiers such as {0:N0}. Extra
            // arguments beyond the highest index are ignored. string.Format throws FormatException
            // when a placeholder index is at or beyond args.Length, or when braces are malformed.
            // Only that exception is caught here, so any other exception still reaches the caller.
            // Example: "下载 ({0}/{1}) {2}" with two arguments throws and continues in the fallback
            // below.
            try { return string.Format(fmt, args); }
            catch (FormatException)
            {
                // 退化路径：按出现顺序逐个替换占位符，{{ / }} 仍视为转义；参数用尽后的 { 原样保留。
                var sb = new StringBuilder();
                // Counts the arguments used so far. The fallback assigns them purely by position
                // and ignores the number written inside each placeholder. So "{1} {0}" with
                // arguments (a, b) gives "a b" here, whereas string.Format would give "b a".
                // Anything after a colon inside a placeholder, such as a width or format
                // specifier, is dropped as well, because the whole placeholder body is skipped.
                int argIndex = 0;
                // Read position in fmt. Each branch below moves it forward by at least one
                // character: the escape branches by two, the placeholder branch past a closing
                // brace or to the end, and the copy branch by one. The loop therefore always
                // finishes, even on malformed input.
                int i = 0;
                // Scans the template once, from left to right. It copies plain text, collapses
                // escaped braces and replaces each single opening brace with the next unused
                // argument. There is a single pass and no backtracking, so the work is linear in
                // the template length.
                while (i < fmt.Length)
                {
                    char ch = fmt[i];
                    // Guards the two-character lookahead so that fmt[i + 1] is never read past the
                    // end of the string. A brace in the last position skips both escape checks and
                    // is handled by the placeholder or copy branch.
                    bool hasNext = i + 1 < fmt.Length;
                    // A doubled opening brace is an escape, as in string.Format: "{{" emits one
                    // literal "{" and uses no argument. It is tested before the placeholder
                    // branch, so "{{0}}" renders as "{0}" instead of taking an argument. Trace for
                    // "{{0}}": position 0 collapses "{{" to "{", "0" is copied, and "}}" collapses
                    // to "}".
                    if (hasNext && ch == '{' && fmt[i + 1] == '{')
                    {
                        sb.Append('{');
                        // Consumes both characters of the escape pair, so the second brace cannot
                        // be read again as the start of a placeholder.
                        i += 2;
                    }
                    else if (hasNext && ch == '}' && fmt[i + 1] == '}')
                    {
                        // A doubled closing brace collapses to a single "}" in the same way. A
                        // lone "}" is not treated as an error in the fallback; it falls through to
                        // the copy branch and is written out unchanged.
                        sb.Append('}');
                        i += 2;
                    }
                    else if (ch == '{' && argIndex < args.Length)
                    {
                        // A single "{" while arguments remain starts a placeholder. The next
                        // argument is appended through StringBuilder.Append(object), which writes
                        // its ToString() text and writes nothing for a null argument. Once the
                        // arguments are used up, this branch stops matching, and later
                        // placeholders are copied literally. Example: "下载 ({0}/{1}) {2}" with
                        // arguments (3, 10) yields "下载 (3/10) {2}".
                        sb.Append(args[argIndex++]);
                        // Finds the first "}" at or after the opening brace. Because fmt[i] is the
                        // "{" itself, any match lies beyond it. Everything between the braces,
                        // whether index digits, alignment or format text, is skipped and never
                        // printed.
                        int close = fmt.IndexOf('}', i);
                        // Without a closing brace, the rest of the template is dropped and the
                        // loop ends. For example, "Value {0 tail" with one argument produces
                        // "Value " followed by that argument, with " tail" lost. Otherwise
                        // scanning resumes just after the "}", so the next character is handled
                        // normally.
                        i = close < 0 ? fmt.Length : close + 1;
                    }
                    else
                    {
                        // Every other character is copied as it is: ordinary text, a "{" that
                        // arrives after all arguments are used, and a lone "}". The position then
                        // moves forward by one.
                        sb.Append(ch);
                        i++;
                    }
                }
                // Returns the partially or fully substituted text. The fallback raises no
                // FormatException of its own, so a broken template or a short argument list
                // produces visible but imperfect text instead of an error.
                return sb.ToString();
            }
        }

        /// <summary>
        /// Display names, one per language, in the same index order as LangCodes. Entry i names the
        /// language that SetLang(LangCodes[i]) selects, and also the column Get reads for it. Each
        /// name is written in its own language, so it stays the same whichever language is active.
        /// </summary>
        public static readonly string[] LangNames = { "中文", "English", "日本語" };
        /// <summary>
        /// The codes accepted by SetLang. Their positions define the column numbers used in every
        /// row of T. Adding a language therefore means appending a code here, a display name at the
        /// same position in LangNames, and one more string at the end of every row in T. If the
        /// three places fall out of step, codes, names and table columns no longer refer to the
        /// same language.
        /// </summary>
        public static readonly string[] LangCodes = { "zh", "en", "ja" };

        /// <summary>
        /// The lookup table. Each key maps to a string array indexed by Lang: column 0 is Chinese,
        /// column 1 English, column 2 Japanese. Rows containing {0}, {1} and so on are templates
        /// for F. All columns of a row should use the same placeholder numbers; otherwise one
        /// language formats normally while another drops into F's positional fallback. The
        /// collection initializer calls Add for each row, so a duplicated key throws
        /// ArgumentException during static initialization. The class then fails with
        /// TypeInitializationException on its first use.
        /// </summary>
        private static readonly Dictionary<string, string[]> T = new Dictionary<string, string[]>
        {
            /* ---------- 顶层 / 菜单 ---------- */
            { "Title",         new[] { "μ",         "μ",       "μ" } },
            { "MnuGame",       new[] { "游戏(&G)",  "Game(&G)", "ゲーム(&G)" } },
            { "MnuLaunch",     new[] { "启动游戏",  "Launch game", "ゲーム起動" } },
            { "MnuKill",       new[] { "结束进程",  "Kill process", "プロセス終了" } },
            { "MnuConsole",    new[] { "控制台",    "Console", "コンソール" } },
            { "MnuDir",        new[] { "打开游戏目录", "Open game folder", "ゲームフォルダを開く" } },
            { "MnuExit",       new[] { "退出",      "Exit", "終了" } },

            { "MnuAccount",    new[] { "账户(&A)",  "Account(&A)", "アカウント(&A)" } },
            { "MnuAccMgr",     new[] { "账户管理器...", "Account manager...", "アカウント管理..." } },
            { "MnuNoAccount",  new[] { "（还没有账户，点上方添加）", "(no accounts yet)", "（アカウントなし）" } },
            { "AccTypeMsa",    new[] { "正版",      "Microsoft", "正規" } },
            { "AccTypeOffline",new[] { "离线",      "Offline", "オフライン" } },
            { "AccAddMsa",     new[] { "添加正版账户...", "Add Microsoft account...", "正規アカウントを追加..." } },
            { "AccAddOffline", new[] { "添加离线账户...", "Add offline account...", "オフラインアカウントを追加..." } },
            { "AccSetActive",  new[] { "设为当前",  "Set active", "使用する" } },
            { "AccCfg",        new[] { "皮肤/披风...", "Skin/Cape...", "スキン/マント..." } },
            /* 皮肤 / 披风 */
            { "SkinTitle",   new[] { "皮肤与披风 — {0}", "Skin & Cape — {0}", "スキンとマント — {0}" } },
            { "SkinSkins",   new[] { "皮肤",      "Skins", "スキン" } },
            { "SkinCapes",   new[] { "披风",      "Capes", "マント" } },
            { "SkinModel",   new[] { "模型:",     "Model:", "モデル:" } },
            { "SkinClassic", new[] { "经典 (宽)", "Classic (wide)", "クラシック" } },
            { "SkinSlim",    new[] { "纤细 (Slim)", "Slim", "スリム" } },
            { "SkinUpload",  new[] { "上传皮肤...", "Upload skin...", "スキンをアップロード..." } },
            { "SkinUseCape", new[] { "使用披风",  "Use cape", "マントを使用" } },
            { "SkinReset",   new[] { "重置皮肤",  "Reset skin", "スキンをリセット" } },
            { "SkinSave",    new[] { "保存皮肤...", "Save skin...", "スキンを保存..." } },
            { "SkinColName", new[] { "名称",      "Name", "名前" } },
            { "SkinColDetail",new[] { "详情",     "Detail", "詳細" } },
            { "SkinColState",new[] { "当前",      "Active", "使用中" } },
            { "SkinNone",    new[] { "（无皮肤记录）", "(no skins)", "（スキンなし）" } },
            { "SkinNoCape",  new[] { "（没有披风）", "(no capes)", "（マントなし）" } },
            { "SkinTokenFail", new[] { "登录已过期，无法获取皮肤 — 请重新登录", "Login expired — sign in again to manage skins", "ログイン期限切れ — 再サインインしてください" } },
            { "SkinFail",    new[] { "操作失败: {0}", "Operation failed: {0}", "操作に失敗: {0}" } },
            { "SkinUploadOk",new[] { "皮肤已上传: {0}", "Skin uploaded: {0}", "スキンをアップロード: {0}" } },
            { "SkinCapeOk",  new[] { "披风已切换", "Cape changed", "マントを切替" } },
            { "SkinResetOk", new[] { "皮肤已重置", "Skin reset", "スキンをリセットしました" } },
            { "SkinOfInfo",  new[] { "OptiFine 披风由 OptiFine 客户端自动管理，游戏内会自动显示，无需切换", "OptiFine capes are managed by the OptiFine client automatically", "OptiFineマントはOptiFineクライアントが自動管理します" } },
            { "AccDelete",     new[] { "删除",      "Delete", "削除" } },
            { "AccDeleteConfirm", new[] { "确定删除账户 {0} 吗？", "Delete account {0}?", "{0}を削除しますか？" } },
            { "AccColName",    new[] { "名称",      "Name", "名前" } },
            { "AccColUuid",    new[] { "UUID",      "UUID", "UUID" } },
            { "AccColActive",  new[] { "当前",      "Active", "使用中" } },
            { "MsgAccSet",      new[] { "已切换账户: {0}", "Account switched: {0}", "アカウント切替: {0}" } },
            { "MsgAccRemoved",  new[] { "已删除账户: {0}", "Account removed: {0}", "アカウントを削除: {0}" } },

            { "MnuVer",        new[] { "版本(&V)",  "Version(&V)", "バージョン(&V)" } },
            { "MnuInstallVer", new[] { "安装新版本...", "Install new version...", "新バージョンをインストール..." } },
            { "MnuPickDir",    new[] { "选择游戏目录...", "Choose game folder...", "ゲームフォルダを選択..." } },
            { "MnuLocalModpack", new[] { "本地安装整合包...", "Install local modpack...", "ローカルモッドパックをインストール..." } },
            { "MnuVerManage",  new[] { "管理当前版本...", "Manage current version...", "現在のバージョンを管理..." } },
            { "VdTitle",       new[] { "版本管理 - {0}", "Version manager - {0}", "バージョン管理 - {0}" } },
            { "VdTabOverview", new[] { "概览",      "Overview", "概要" } },
            { "VdTabFolder",   new[] { "文件夹",    "Folders", "フォルダ" } },
            { "VdTabSaves",    new[] { "存档",      "Worlds", "ワールド" } },
            { "VdTabShots",    new[] { "截图",      "Screenshots", "スクリーンショット" } },
            { "VdTabMods",     new[] { "模组",      "Mods", "モッド" } },
            { "VdTabShaders",  new[] { "光影",      "Shaders", "シェーダー" } },
            { "VdTabRp",       new[] { "资源包",    "Resource packs", "リソースパック" } },
            { "VdTabGame",     new[] { "游戏设置",  "Game settings", "ゲーム設定" } },
            { "VdOpenData",    new[] { "打开数据文件夹", "Open data folder", "データフォルダを開く" } },
            { "VdOpenVer",     new[] { "打开版本文件夹", "Open version folder", "バージョンフォルダを開く" } },
            { "VdOpenGame",    new[] { "打开游戏根目录", "Open game root", "ゲームルートを開く" } },
            { "VdOpenWorlds",  new[] { "打开存档文件夹", "Open worlds folder", "ワールドフォルダを開く" } },
            { "VdOpenShots",   new[] { "打开截图文件夹", "Open screenshots folder", "スクリーンショットを開く" } },
            { "VdOpenShaders", new[] { "打开光影文件夹", "Open shaders folder", "シェーダーフォルダを開く" } },
            { "VdOpenRp",      new[] { "打开资源包文件夹", "Open resource packs folder", "リソースパックを開く" } },
            { "VdOpenMods",    new[] { "打开模组文件夹", "Open mods folder", "モッドフォルダを開く" } },
            { "VdDelete",      new[] { "删除",      "Delete", "削除" } },
            { "VdOpen",        new[] { "打开所在文件夹", "Open folder", "フォルダを開く" } },
            { "VdMem",         new[] { "内存 (MB)", "Memory (MB)", "メモリ (MB)" } },
            { "VdWidth",       new[] { "窗口宽度",  "Window width", "ウィンドウ幅" } },
            { "VdHeight",      new[] { "窗口高度",  "Window height", "ウィンドウ高さ" } },
            { "VdFullscreen",  new[] { "全屏启动",  "Fullscreen", "全画面" } },
            { "VdJvm",         new[] { "附加 JVM 参数", "Extra JVM args", "追加 JVM 引数" } },
            { "VdGameHint",    new[] { "留空/默认 = 跟随全局设置；保存后对当前版本生效", "Blank/default = follow global settings; applies to this version", "空欄/既定 = グローバル設定に従う；このバージョンに適用" } },
            { "VdSave",        new[] { "保存",      "Save", "保存" } },
            { "VdSaved",       new[] { "已保存",    "Saved", "保存済み" } },
            { "VdFolderHint",  new[] { "数据文件夹（存档/模组/截图等，随版本隔离）：\r\n{0}\r\n\r\n版本文件夹（json/jar）：\r\n{1}",
                                       "Data folder (worlds/mods/screenshots, follows isolation):\r\n{0}\r\n\r\nVersion folder (json/jar):\r\n{1}",
                                       "データフォルダ（ワールド/モッド/スクショ等、分離に従う）：\r\n{0}\r\n\r\nバージョンフォルダ（json/jar）：\r\n{1}" } },
            { "VdOvId",        new[] { "版本: {0}", "Version: {0}", "バージョン: {0}" } },
            { "VdOvMc",        new[] { "游戏版本: {0}", "Game version: {0}", "ゲームバージョン: {0}" } },
            { "VdOvLoader",    new[] { "加载器: {0}", "Loader: {0}", "ローダー: {0}" } },
            { "VdOvGameDir",   new[] { "游戏根目录: {0}", "Game root: {0}", "ゲームルート: {0}" } },
            { "VdOvDataDir",   new[] { "数据目录: {0}", "Data folder: {0}", "データフォルダ: {0}" } },
            { "VdOvIsolate",   new[] { "版本隔离: {0}", "Isolation: {0}", "バージョン分離: {0}" } },
            { "VdIsoOn",       new[] { "开启",      "On", "オン" } },
            { "VdIsoOff",      new[] { "关闭",      "Off", "オフ" } },
            { "VdUseCustom",   new[] { "启用特定设置（关闭 = 跟随全局设置）", "Use custom settings (off = follow global)", "個別設定を有効化（オフ = グローバルに従う）" } },
            { "VdTitle2",      new[] { "游戏窗口标题", "Game window title", "ゲームウィンドウタイトル" } },
            { "VdJavaGlobal",  new[] { "跟随全局设置", "Follow global settings", "グローバル設定に従う" } },
            { "VdServer",      new[] { "自动进入服务器 (IP:端口)", "Auto-join server (IP:port)", "サーバーへ自動接続 (IP:ポート)" } },
            { "VdGameArgs",    new[] { "附加游戏参数", "Extra game args", "追加ゲーム引数" } },
            { "VdPre",         new[] { "启动前执行命令", "Pre-launch command", "起動前コマンド" } },
            { "VdFix",         new[] { "补全文件", "Verify & repair", "ファイル修復" } },
            { "VdFixing",      new[] { "正在补全文件...", "Repairing files...", "ファイルを修復中..." } },
            { "VdFixDone",     new[] { "补全完成，文件已就绪", "Repair finished, files are ready", "修復完了、ファイル準備完了" } },
            { "VdFixFail",     new[] { "补全失败: {0}", "Repair failed: {0}", "修復に失敗: {0}" } },
            { "VdDeleteVer",   new[] { "删除版本", "Delete version", "バージョンを削除" } },
            { "VdDelConfirm",  new[] { "确定删除版本 {0} 吗？", "Delete version {0}?", "バージョン {0} を削除しますか？" } },
            { "MpInsDlgTitle", new[] { "安装整合包", "Install Modpack", "モッドパックをインストール" } },
            { "MpBtnInstall",  new[] { "安装", "Install", "インストール" } },
            { "MpBtnBrowse",   new[] { "其它...", "Browse...", "その他..." } },
            { "MpColLoader",   new[] { "加载器", "Loader", "ローダー" } },
            { "MpColMc",       new[] { "MC 版本", "MC version", "MC バージョン" } },
            { "MpColCount",    new[] { "内容文件", "Files", "ファイル数" } },
            { "MpCountFmt",    new[] { "{0} 个文件", "{0} files", "{0} 個のファイル" } },
            { "MpEmpty",       new[] { "modpacks 目录无整合包，可点「其它...」选择", "No modpacks in the modpacks folder, use Browse...", "modpacks フォルダにモッドパックなし、「その他...」で選択" } },
            { "MpUnsupported", new[] { "无法识别的整合包格式", "Unrecognized modpack format", "認識できないモッドパック形式" } },
            { "MpUnsupportedLoader",new[] { "不支持的加载器: {0}", "Unsupported loader: {0}", "未対応のローダー: {0}" } },
            { "MpDlFile",      new[] { "下载 ({0}/{1}) {2}", "Downloading ({0}/{1}) {2}", "ダウンロード中 ({0}/{1}) {2}" } },
            { "MpQuery",       new[] { "查询 CurseForge 文件 ({0}/{1})...", "Querying CurseForge files ({0}/{1})...", "CurseForge ファイルを照会中 ({0}/{1})..." } },
            { "MpOverride",    new[] { "解压覆盖文件...", "Extracting overrides...", "上書きファイルを展開中..." } },
            { "MpFileFail",    new[] { "文件失败(已跳过) {0}: {1}", "File failed (skipped) {0}: {1}", "ファイル失敗(スキップ) {0}: {1}" } },
            { "MsgMpStart",    new[] { "开始安装整合包 {0}...", "Installing modpack {0}...", "モッドパック {0} をインストール中..." } },
            { "MsgMpDone",     new[] { "整合包安装完成: {0}", "Modpack installed: {0}", "モッドパックのインストール完了: {0}" } },
            { "MsgMpFail",     new[] { "整合包 {0} 安装失败: {1}", "Modpack {0} install failed: {1}", "モッドパック {0} のインストールに失敗: {1}" } },
            { "DlgPickDirTitle", new[] { "选择 .minecraft 游戏目录", "Choose the .minecraft game folder", ".minecraft ゲームフォルダを選択" } },
            { "MnuDownload",   new[] { "下载(&D)",  "Download(&D)", "ダウンロード(&D)" } },
            { "MnuDlVanilla",  new[] { "原版游戏",  "Vanilla game", "バニラ" } },
            { "MnuDlLoader",   new[] { "模组加载器与 OF", "Mod loaders & OptiFine", "モッドローダーとOF" } },
            { "MnuDlOf",       new[] { "OptiFine（为已装版本）...", "OptiFine (for an installed version)...", "OptiFine（導入済みバージョン用）..." } },
            { "MnuDlFabric",   new[] { "Fabric（为已装版本）...", "Fabric (for an installed version)...", "Fabric（導入済みバージョン用）..." } },
            { "MnuDlForge",    new[] { "Forge（为已装版本）...", "Forge (for an installed version)...", "Forge（導入済みバージョン用）..." } },
            { "OfDlgTitle",    new[] { "安装 OptiFine", "Install OptiFine", "OptiFineをインストール" } },
            { "FbDlgTitle",    new[] { "安装 Fabric", "Install Fabric", "Fabricをインストール" } },
            { "FgDlgTitle",    new[] { "安装 Forge",  "Install Forge", "Forgeをインストール" } },
            { "OfPickBase",    new[] { "基础版本:", "Base version:",    "ベースバージョン:" } },
            { "OfPickBuild",   new[] { "构建版本:", "Build:",           "ビルド:" } },
            { "MnuDlJava",     new[] { "Java",       "Java",       "Java" } },
            { "MnuDlMod",      new[] { "Mod",        "Mods",       "Mod" } },
            { "MnuModSearch",  new[] { "搜索模组...", "Search mods...", "モッドを検索..." } },
            { "MnuMpSearch",   new[] { "搜索整合包...", "Search modpacks...", "モッドパックを検索..." } },
            { "MnuRpSearch",   new[] { "搜索资源包...", "Search resource packs...", "リソースパックを検索..." } },
            { "MnuShSearch",   new[] { "搜索光影包...", "Search shader packs...", "シェーダーパックを検索..." } },
            { "ModDlgTitle",   new[] { "模组下载",  "Mod Download",  "モッドダウンロード" } },
            { "MpDlgTitle",    new[] { "整合包下载","Modpack Download","モッドパックダウンロード" } },
            { "RpDlgTitle",    new[] { "资源包下载","Resource Pack Download","リソースパックダウンロード" } },
            { "ShDlgTitle",    new[] { "光影包下载","Shader Pack Download","シェーダーパックダウンロード" } },
            { "ModQHint",      new[] { "关键词",    "Keywords",      "キーワード" } },
            { "ModAny",        new[] { "全部",      "Any",           "すべて" } },
            { "LdrFabric",     new[] { "Fabric",    "Fabric",        "Fabric" } },
            { "LdrForge",      new[] { "Forge",     "Forge",         "Forge" } },
            { "LdrQuilt",      new[] { "Quilt",     "Quilt",         "Quilt" } },
            { "LdrNeoForge",   new[] { "NeoForge",  "NeoForge",      "NeoForge" } },
            { "ModBtnSearch",  new[] { "搜索",      "Search",        "検索" } },
            { "ModColName",    new[] { "名称",      "Name",          "名前" } },
            { "ModColAuthor",  new[] { "作者",      "Author",        "作者" } },
            { "ModColDl",      new[] { "下载量",    "Downloads",     "DL数" } },
            { "ModColDesc",    new[] { "简介",      "Summary",       "概要" } },
            { "ModBtnDl",      new[] { "下载",      "Download",      "ダウンロード" } },
            { "ModBtnBrowse",  new[] { "浏览...",   "Browse...",     "参照..." } },
            { "ModDlTo",       new[] { "下载到: {0}", "Save to: {0}", "保存先: {0}" } },
            { "ModSearching",  new[] { "搜索中...", "Searching...",  "検索中..." } },
            { "ModSearchFail", new[] { "搜索失败: {0}", "Search failed: {0}", "検索失敗: {0}" } },
            { "ModSearchEmpty",new[] { "无结果",     "No results",   "結果なし" } },
            { "ModFilesPick",  new[] { "（选择左侧模组后显示文件）", "(select a mod to list files)", "（左側でモッドを選択すると表示）" } },
            { "ModFilesLoading",new[] { "文件列表加载中...", "Loading files...", "ファイル一覧を読み込み中..." } },
            { "ModFilesEmpty", new[] { "无适配文件",  "No matching files", "該当ファイルなし" } },
            { "ModFilesFail",  new[] { "文件列表失败: {0}", "Failed to list files: {0}", "ファイル一覧の取得に失敗: {0}" } },
            { "ModDlNow",      new[] { "正在下载 {0}...", "Downloading {0}...", "{0} をダウンロード中..." } },
            { "ModDlOk",       new[] { "已下载: {0}", "Downloaded: {0}", "ダウンロード済み: {0}" } },
            { "ModDlHave",     new[] { "已存在，跳过: {0}", "Already exists, skipping: {0}", "既に存在、スキップ: {0}" } },
            { "ModDlFail",     new[] { "下载失败: {0}", "Download failed: {0}", "ダウンロードに失敗: {0}" } },
            { "ModNoVer",      new[] { "请先安装一个版本再下载模组", "Install a version before downloading mods", "モッドのダウンロード前にバージョンをインストールしてください" } },
            { "MnuDlModpack",  new[] { "整合包",    "Modpacks",         "モッドパック" } },
            { "MnuDlShader",   new[] { "光影包",    "Shaders",          "シェーダー" } },
            { "MnuDlResource", new[] { "资源包",    "Resource packs",   "リソースパック" } },
            { "MnuComingSoon", new[] { "（即将推出）", "(coming soon)", "（近日公開）" } },
            { "MnuJavaDl",     new[] { "Java {0} (Temurin)", "Java {0} (Temurin)", "Java {0} (Temurin)" } },
            { "StatusJavaDl",  new[] { "正在下载 Java {0}...", "Downloading Java {0}...", "Java {0} をダウンロード中..." } },
            { "MsgJavaDlStart",new[] { "开始下载 Java {0} ...", "Downloading Java {0} ...", "Java {0} のダウンロード開始..." } },
            { "MsgJavaDlDone", new[] { "Java {0} 安装完成: {1}", "Java {0} installed: {1}", "Java {0} のインストール完了: {1}" } },
            { "MsgJavaDlFail", new[] { "Java 下载失败: {0}", "Java download failed: {0}", "Javaのダウンロード失敗: {0}" } },
            { "MsgJavaExists", new[] { "Java {0} 已安装，跳过下载", "Java {0} already installed, skipping", "Java {0} は既にインストール済み" } },
            { "DlStepZip", new[] { "下载压缩包...", "Downloading archive...", "アーカイブをダウンロード中..." } },
            { "DlStepExtract", new[] { "解压...", "Extracting...", "展開中..." } },
            { "DlStepSource", new[] { "尝试源: {0}", "Trying source: {0}", "ソースを試行: {0}" } },
            { "MnuJava",       new[] { "Java(&J)",  "Java(&J)",  "Java(&J)" } },
            { "MnuAddJava",    new[] { "添加Java...", "Add Java...", "Javaを追加..." } },
            { "MnuRemoveJava", new[] { "移除选中的自定义Java", "Remove selected custom Java", "選択中のカスタムJavaを削除" } },

            { "MnuOpt",        new[] { "选项(&O)",  "Options(&O)", "オプション(&O)" } },
            { "MnuMem",        new[] { "内存",      "Memory",      "メモリ" } },
            { "MnuSource",     new[] { "下载源",    "Download source", "ダウンロード元" } },
            { "MnuSrcOfficial",new[] { "Mojang 官方", "Mojang official", "Mojang公式" } },
            { "MnuSrcBmcl",    new[] { "BMCLAPI 镜像", "BMCLAPI mirror", "BMCLAPIミラー" } },
            { "MnuLang",       new[] { "语言",      "Language",    "言語" } },
            { "MnuIsolate",    new[] { "版本隔离",  "Version isolation", "バージョン分離" } },
            { "MsgIsolateOn",  new[] { "版本隔离已开启 — 各版本文件将写入 versions/<版本名>/",   "Version isolation ON — per-version files go to versions/<id>/", "バージョン分離ON — 各バージョンのファイルはversions/<id>/へ" } },
            { "MsgIsolateOff", new[] { "版本隔离已关闭 — 使用游戏根目录", "Version isolation OFF — using game root folder", "バージョン分離OFF — ゲームルートを使用" } },
            { "MnuAbout",      new[] { "关于(&H)",  "About(&H)",   "情報(&H)" } },
            { "MnuAboutItem",  new[] { "关于 μLauncher...", "About μLauncher...", "μLauncherについて..." } },

            /* ---------- 状态栏 ---------- */
            { "Ready",         new[] { "就绪",      "Ready",       "準備完了" } },
            { "StatusRunning", new[] { "运行中 (PID {0})", "Running (PID {0})", "実行中 (PID {0})" } },
            { "StatusLaunching",new[] { "正在启动...", "Launching...", "起動中..." } },
            { "StatusInstalling",new[] { "正在安装 {0}...", "Installing {0}...", "{0}をインストール中..." } },
            { "StatusDownload",new[] { "下载中 {0}/{1}", "Downloading {0}/{1}", "ダウンロード {0}/{1}" } },

            /* ---------- 消息框 ---------- */
            { "Tip",           new[] { "提示",      "Info",         "情報" } },
            { "Err",           new[] { "错误",      "Error",        "エラー" } },
            { "MsgStart",      new[] { "μLauncher v{0} 就绪", "μLauncher v{0} ready", "μLauncher v{0} 準備完了" } },
            { "LogClient",     new[] { "[客户端] {0}", "[client] {0}", "[クライアント] {0}" } },
            { "LogLib",        new[] { "[库] {0}",     "[library] {0}", "[ライブラリ] {0}" } },
            { "LogAsset",      new[] { "[资源] {0}",   "[asset] {0}", "[リソース] {0}" } },
            { "MsgGameExit",   new[] { "游戏已退出 (代码 {0})", "Game exited (code {0})", "ゲーム終了 (コード {0})" } },
            { "MsgKill",       new[] { "已发送结束请求", "Kill requested", "終了を要求しました" } },
            { "MsgNoProcess",  new[] { "游戏未在运行", "Game is not running", "ゲームは起動していません" } },
            { "MsgNoVersion",  new[] { "未选择版本 — 请在 版本 菜单选择或安装", "No version selected — pick one in the Version menu", "バージョン未選択 — バージョンメニューで選択してください" } },
            { "MsgNoVersion2", new[] { "游戏目录里没有版本 — 请先安装", "No versions in game folder — install one first", "ゲームフォルダにバージョンがありません — 先にインストールしてください" } },
            { "MsgNeedJava",   new[] { "此版本需要 Java {0}，未找到合适的 Java — 请在 Java 菜单添加", "This version needs Java {0}, none found — add one in the Java menu", "このバージョンにはJava {0}が必要です — Javaメニューで追加してください" } },
            { "MsgJavaSet",    new[] { "Java 已切换: {0}", "Java set: {0}", "Javaを設定: {0}" } },
            { "MsgJavaRemoved",new[] { "已移除自定义 Java: {0}", "Removed custom Java: {0}", "カスタムJavaを削除: {0}" } },
            { "MsgDirSet",     new[] { "游戏目录: {0}", "Game folder: {0}", "ゲームフォルダ: {0}" } },
            { "MsgNameSet",    new[] { "离线玩家名: {0}", "Offline player: {0}", "オフラインプレイヤー: {0}" } },
            { "MsgVerSet",     new[] { "已选择版本: {0}", "Version selected: {0}", "バージョン選択: {0}" } },
            { "MsgMemSet",     new[] { "内存已设为 {0}", "Memory set to {0}", "メモリを{0}に設定" } },
            { "MsgSrcSet",     new[] { "下载源: {0}", "Download source: {0}", "ダウンロード元: {0}" } },
            { "MsgLangChanged",new[] { "语言已切换", "Language changed", "言語を切替" } },
            { "MsgMsaOk",      new[] { "微软账号登录成功: {0}", "Microsoft sign-in ok: {0}", "Microsoftサインイン成功: {0}" } },
            { "MsgMsaLogout",  new[] { "已登出微软账号", "Signed out Microsoft", "Microsoftをサインアウトしました" } },
            { "MsgMsaFail",    new[] { "微软账号登录失败: {0}", "Microsoft sign-in failed: {0}", "Microsoftサインイン失敗: {0}" } },
            { "MsgMsaExpired", new[] { "微软登录已过期，请重新登录 — 本次将以离线模式启动", "Microsoft login expired, sign in again — launching offline this time", "Microsoftログイン期限切れ — 今回はオフラインで起動します" } },

            /* ---------- 安装流程 ---------- */
            { "MsgInstallStart",new[] { "开始安装 {0} ...", "Installing {0} ...", "{0} のインストール開始..." } },
            { "MsgInstallDone", new[] { "安装完成: {0}", "Installed: {0}", "インストール完了: {0}" } },
            { "MsgInstallFail", new[] { "安装失败: {0}", "Install failed: {0}", "インストール失敗: {0}" } },
            { "MsgVerJson",     new[] { "获取版本信息...", "Fetching version info...", "バージョン情報を取得中..." } },
            { "MsgClient",      new[] { "下载客户端...", "Downloading client...", "クライアントをダウンロード中..." } },
            { "MsgLibs",        new[] { "下载依赖库 {0}/{1}", "Libraries {0}/{1}", "ライブラリ {0}/{1}" } },
            { "MsgAssets",      new[] { "下载资源文件 {0}/{1}", "Assets {0}/{1}", "アセット {0}/{1}" } },
            { "MsgInstallBusy", new[] { "已有安装任务在进行", "An install is already running", "インストールが実行中です" } },
            { "InstCustomLbl",  new[] { "版本名:", "Version name:", "バージョン名:" } },
            { "InstCustomTip",  new[] { "（可选，留空则按版本号命名）", "(optional, blank = version id)", "（任意、空欄でバージョンid）" } },
            { "InstDup",        new[] { "版本 {0} 已存在", "Version {0} already exists", "バージョン {0} は既に存在します" } },
            { "InstBadName",    new[] { "版本名包含非法字符", "Version name contains invalid characters", "バージョン名に使えない文字が含まれています" } },
            /* OptiFine */
            { "OfColLoading",new[] { "获取列表...", "Fetching list...", "リストを取得中..." } },
            { "OfColEmpty",  new[] { "此版本没有可用构建", "No builds available for this version", "このバージョンのビルドはありません" } },
            { "OfColFail",   new[] { "列表获取失败", "Failed to fetch list", "リストの取得に失敗" } },
            { "MsgOfDl",    new[] { "下载 OptiFine 安装器...", "Downloading OptiFine installer...", "OptiFineインストーラーをダウンロード中..." } },
            { "MsgOfRun",   new[] { "正在安装 OptiFine ...", "Installing OptiFine ...", "OptiFine をインストール中..." } },
            { "MsgOfDone",  new[] { "OptiFine 安装完成: {0}", "OptiFine installed: {0}", "OptiFineインストール完了: {0}" } },
            { "MsgOfFail",  new[] { "OptiFine 安装失败: {0}", "OptiFine install failed: {0}", "OptiFineのインストール失敗: {0}" } },
            { "MsgOfExists",new[] { "OptiFine 已安装，跳过: {0}", "OptiFine already installed, skipping: {0}", "OptiFineはインストール済み: {0}" } },
            { "MsgOfMigrate",new[] { "检测到旧命名 {0}，已转换为 {1}", "Legacy name {0} found, renamed to {1}", "旧名称 {0} を {1} に変換しました" } },
            { "MsgOfClean", new[] { "清理上次未完成的 OptiFine 残留: {0}", "Cleaned incomplete OptiFine leftover: {0}", "未完了のOptiFine残骸を削除: {0}" } },
            { "LdrType",    new[] { "加载器类型", "Loader type", "ローダー種類" } },
            { "LblFabApi",  new[] { "Fabric API", "Fabric API", "Fabric API" } },
            { "ChkFabApi",  new[] { "同时安装，版本：", "Also install, version:", "同時インストール、バージョン：" } },
            { "MsgFabricDl",new[] { "正在下载 Fabric 安装器...", "Downloading Fabric installer...", "Fabricインストーラーをダウンロード中..." } },
            { "MsgFabricRun",new[] { "正在运行 Fabric 安装器...", "Running Fabric installer...", "Fabricインストーラーを実行中..." } },
            { "MsgForgeDl", new[] { "正在下载 Forge 安装器...", "Downloading Forge installer...", "Forgeインストーラーをダウンロード中..." } },
            { "MsgForgeRun",new[] { "正在运行 Forge 安装器（自动下载依赖，请耐心等待）...", "Running Forge installer (downloads deps, please wait)...", "Forgeインストーラーを実行中（依存関係を自動ダウンロード）..." } },
            { "MsgNoJava",  new[] { "未找到可用的 Java，请先在 Java 菜单添加", "No usable Java found — add one in the Java menu first", "利用可能なJavaがありません — Javaメニューで追加してください" } },
            { "MsgLoaderExists",new[] { "已安装，跳过: {0}", "Already installed, skipping: {0}", "インストール済み: {0}" } },
            { "MsgFabApiHave",new[] { "Fabric API 已存在，跳过下载", "Fabric API already present, skipping", "Fabric APIは既に存在、スキップ" } },
            { "MsgFabApiDl",new[] { "正在下载 Fabric API...", "Downloading Fabric API...", "Fabric APIをダウンロード中..." } },
            { "MsgFabApiOk",new[] { "Fabric API 已安装: {0}", "Fabric API installed: {0}", "Fabric APIインストール済み: {0}" } },
            { "MsgFabApiFail",new[] { "Fabric API 下载失败（不影响 Fabric 本体）: {0}", "Fabric API download failed (Fabric itself unaffected): {0}", "Fabric APIのダウンロードに失敗（Fabric本体には影響なし）: {0}" } },
            { "MsgLoaderFail",new[] { "模组加载器安装失败: {0}", "Mod loader install failed: {0}", "モッドローダーのインストールに失敗: {0}" } },
            { "MsgLaunchFail",new[] { "启动失败: {0}", "Launch failed: {0}", "起動失敗: {0}" } },
            { "MsgLaunchRun",new[] { "已启动 {0} (PID {1})", "Launched {0} (PID {1})", "{0} を起動 (PID {1})" } },
            { "MsgSkipValid",new[] { "文件完整，跳过下载", "Files intact, skipping download", "ファイルは完全です" } },

            /* ---------- 对话框通用 ---------- */
            { "DlgOk",          new[] { "确定",  "OK",      "OK" } },
            { "DlgCancel",      new[] { "取消",  "Cancel",  "キャンセル" } },
            { "DlgBrowse",      new[] { "浏览...", "Browse...", "参照..." } },
            { "DlgNameTitle",   new[] { "离线玩家名", "Offline player name", "オフラインプレイヤー名" } },
            { "DlgNameLabel",   new[] { "玩家名 (3-16 字符):", "Player name (3-16 chars):", "プレイヤー名 (3-16文字):" } },
            { "DlgDirTitle",    new[] { "游戏目录", "Game folder", "ゲームフォルダ" } },
            { "DlgJavaTitle",   new[] { "选择 Java (java.exe)", "Pick Java (java.exe)", "Javaを選択 (java.exe)" } },

            /* ---------- 微软账号登录 ---------- */
            { "MsaTitle",       new[] { "微软账号登录", "Microsoft sign-in", "Microsoftサインイン" } },
            { "MsaStep1",       new[] { "1. 点击下方按钮打开登录页面，输入代码:", "1. Open the sign-in page and enter this code:", "1. 下のボタンでページを開き、コードを入力:" } },
            { "MsaOpenPage",    new[] { "打开登录页面", "Open sign-in page", "ページを開く" } },
            { "MsaWaiting",     new[] { "等待登录...", "Waiting for sign-in...", "サインイン待ち..." } },
            { "MsaDone",        new[] { "登录成功", "Signed in", "サインイン成功" } },
            { "MsaFail",        new[] { "登录失败", "Sign-in failed", "サインイン失敗" } },
            { "MsaClose",       new[] { "关闭",    "Close",    "閉じる" } },
            { "MsaCopy",        new[] { "复制代码", "Copy code",  "コードをコピー" } },
            { "MsaCopied",      new[] { "已复制", "Copied",    "コピーしました" } },

            /* ---------- 安装新版本 ---------- */
            { "InstTitle",      new[] { "安装新版本", "Install new version", "新バージョンをインストール" } },
            { "InstRefresh",    new[] { "刷新",    "Refresh",   "更新" } },
            { "InstInstall",    new[] { "安装",    "Install",   "インストール" } },
            { "InstClose",      new[] { "关闭",    "Close",     "閉じる" } },
            { "InstSnapshots",  new[] { "显示快照与远古版本", "Show snapshots & old versions", "スナップショットと旧版を表示" } },
            { "InstColVer",     new[] { "版本",    "Version",   "バージョン" } },
            { "InstColType",    new[] { "类型",    "Type",      "種類" } },
            { "InstColDate",    new[] { "发布时间","Released",  "リリース" } },
            { "InstColState",   new[] { "状态",    "State",     "状態" } },
            { "InstStateOk",    new[] { "已安装",  "installed", "インストール済" } },
            { "TypeRelease",    new[] { "正式版",  "Release",   "正式版" } },
            { "TypeSnapshot",   new[] { "快照",    "Snapshot",  "スナップショット" } },
            { "TypeOld",        new[] { "远古版",  "Old beta",  "旧版" } },

            /* ---------- 关于窗口 ---------- */
            { "AboutTitle",     new[] { "关于 μLauncher", "About μLauncher", "μLauncherについて" } },
            { "AboutCollect",   new[] { "正在获取硬件信息...", "Gathering hardware info...", "ハードウェア情報を取得中..." } },
            { "AboutCopy",      new[] { "复制信息", "Copy info", "情報をコピー" } },
            { "AboutCopied",    new[] { "已复制到剪贴板", "Copied to clipboard", "クリップボードにコピーしました" } },
            { "AboutClose",     new[] { "关闭",    "Close",     "閉じる" } },
            { "AboutCPU",       new[] { "处理器",  "CPU",       "プロセッサー" } },
            { "AboutGPU",       new[] { "显卡",    "GPU",       "グラフィックス" } },
            { "AboutMem",       new[] { "内存",    "Memory",    "メモリ" } },
            { "AboutOS",        new[] { "系统",    "OS",        "OS" } },
            { "AboutJava",      new[] { "Java",    "Java",      "Java" } },
            { "AboutAvail",     new[] { "可用",    "available", "使用可能" } },
            { "AboutUnknown",   new[] { "未检测",  "not detected", "未検出" } },
            { "AboutLauncher",  new[] { "启动器版本", "Launcher version", "ランチャーバージョン" } },
            { "AboutAccount",   new[] { "当前账户", "Account",    "アカウント" } },
            { "AboutGameDir",   new[] { "游戏目录", "Game folder", "ゲームフォルダ" } },
            { "AboutVersions",  new[] { "已装版本", "Versions installed", "インストール済み" } },
            { "AboutNet",       new[] { ".NET 运行时", ".NET runtime", ".NET ランタイム" } },
            { "AboutNone",      new[] { "未登录",  "not logged in", "未ログイン" } },
            { "AboutCount",     new[] { "{0} 个", "{0}", "{0} 個" } },

            /* ---------- 自定义窗口标题 ---------- */
            { "MnuTitle",       new[] { "自定义窗口标题...",     "Custom window title...", "ウィンドウタイトルの変更..." } },
            { "DlgTitleLabel",  new[] { "游戏窗口标题（留空恢复默认）：", "Game window title (empty = default):", "ゲームウィンドウのタイトル（空でデフォルト）:" } },
            { "MsgTitleSet",    new[] { "游戏窗口标题已设为：{0}", "Game window title set to: {0}", "ウィンドウタイトルを設定：{0}" } },
            { "MsgTitleReset",  new[] { "游戏窗口标题已恢复默认", "Game window title reset to default", "ウィンドウタイトルをデフォルトに戻しました" } },

            /* ---------- 游戏进程优先级 ---------- */
            { "MnuPriority",    new[] { "进程优先级", "Process priority", "プロセス優先度" } },
            { "PriNormal",      new[] { "普通",      "Normal",     "通常" } },
            { "PriAbove",       new[] { "高于正常",  "Above normal","通常より高い" } },
            { "PriHigh",        new[] { "高",        "High",       "高" } },
            { "PriBelow",       new[] { "低于正常",  "Below normal","通常より低い" } },
            { "PriIdle",        new[] { "低",        "Low",        "低" } },
            { "MsgPriSet",      new[] { "游戏进程优先级已设为：{0}", "Game process priority set to: {0}", "ゲームプロセスの優先度を設定：{0}" } },

            /* ---------- 内存自定义 ---------- */
            { "MnuMemAuto",     new[] { "自动分配",     "Auto",       "自動割り当て" } },
            { "MnuMemCustom",   new[] { "自定义内存...", "Custom memory...", "カスタムメモリ..." } },
            { "DlgMemLabel",    new[] { "内存大小（MB，512–{0}）：", "Memory in MB (512–{0}):", "メモリ（MB、512–{0}）:" } },
            { "DlgMemErr",      new[] { "内存需在 512–{0} MB 之间", "Memory must be between 512 and {0} MB", "メモリは512–{0} MBの間で指定してください" } },
            { "MsgMemAuto",     new[] { "已启用自动分配（当前 {0}）", "Auto memory enabled ({0} now)", "自動割り当てを有効化（現在 {0}）" } },

            /* ---------- 高级选项（JVM / 游戏参数 / 启动前命令）---------- */
            { "MnuAdvanced",    new[] { "高级选项",   "Advanced options", "高度な設定" } },
            { "MnuAdvJvm",      new[] { "Java 虚拟机参数", "Java VM arguments", "Java VM引数" } },
            { "MnuAdvGame",     new[] { "游戏参数",      "Game arguments",     "ゲーム引数" } },
            { "MnuAdvPre",      new[] { "启动前执行命令", "Pre-launch command",  "起動前コマンド" } },
            { "DlgAdvJvm",      new[] { "附加 JVM 参数（留空清除）：", "Extra JVM args (empty = none):", "追加JVM引数（空で解除）:" } },
            { "DlgAdvGame",     new[] { "附加游戏参数（留空清除）：", "Extra game args (empty = none):", "追加ゲーム引数（空で解除）:" } },
            { "DlgAdvPre",      new[] { "启动游戏前执行的命令（留空清除）：", "Command to run before launch (empty = none):", "起動前に実行するコマンド（空で解除）:" } },
            { "MsgAdvSet",      new[] { "已设置{0}：{1}", "{0} set: {1}", "{0}を設定：{1}" } },
            { "MsgAdvClear",    new[] { "{0}已清除", "{0} cleared", "{0}をクリアしました" } },
            { "MsgAdvPreDone",  new[] { "启动前命令已执行", "Pre-launch command executed", "起動前コマンドを実行しました" } },
            { "MsgAdvPreTimeout",new[] { "启动前命令执行超时（15 秒），继续启动", "Pre-launch command timed out (15s), continuing", "起動前コマンドがタイムアウト（15秒）、起動を続行します" } },
            { "MsgAdvPreFail",  new[] { "启动前命令执行失败：{0}", "Pre-launch command failed: {0}", "起動前コマンドの実行に失敗：{0}" } },

            /* ---------- GC 调优 / 下载设置 ---------- */
            { "MnuGc",          new[] { "GC 调优",  "GC tuning",  "GCチューニング" } },
            { "GcDefault",      new[] { "跟随版本默认", "Version default", "バージョンの既定" } },
            { "GcG1",           new[] { "调优 G1GC", "Tuned G1GC", "チューニング済みG1GC" } },
            { "GcZgc",          new[] { "ZGC（需 Java 15+）", "ZGC (Java 15+)", "ZGC（Java 15+が必要）" } },
            { "MsgGcSet",       new[] { "GC 调优已设为：{0}", "GC tuning set to: {0}", "GCチューニングを設定：{0}" } },
            { "MnuDlSet",       new[] { "下载设置",  "Download settings", "ダウンロード設定" } },
            { "MnuDlThreads",   new[] { "下载线程数", "Download threads", "ダウンロードスレッド数" } },
            { "MnuDlRetries",   new[] { "失败重试次数", "Retry count",     "再試行回数" } },
            { "MnuDlTimeout",   new[] { "下载超时（秒）", "Download timeout (s)", "ダウンロードタイムアウト（秒）" } },
            { "DlgDlThreads",   new[] { "同时下载数（1–64）：", "Concurrent downloads (1–64):", "同時ダウンロード数（1–64）:" } },
            { "DlgDlRetries",   new[] { "每个文件失败重试次数（0–10）：", "Retries per file (0–10):", "ファイルごとの再試行回数（0–10）:" } },
            { "DlgDlTimeout",   new[] { "单请求超时秒数（30–600）：", "Request timeout in seconds (30–600):", "リクエストタイムアウト秒数（30–600）:" } },
            { "DlgDlErr",       new[] { "请输入 {0}–{1} 之间的整数", "Enter an integer between {0} and {1}", "{0}–{1}の整数を入力してください" } },
            { "MsgDlSet",       new[] { "{0}已设为 {1}",   "{0} set to {1}", "{0}を{1}に設定しました" } },
            { "MnuDlMode",      new[] { "下载方式",  "Download mode", "ダウンロード方式" } },
            { "DlModeDyn",      new[] { "动态分块（多源聚合）", "Dynamic chunks (multi-source)", "動的チャンク（マルチソース）" } },
            { "DlModeHmcl",     new[] { "HMCL 式分段续传", "HMCL-style segments (resume)", "HMCL式セグメント（レジューム）" } },
            { "MsgDlMode",      new[] { "下载方式已设为：{0}", "Download mode set to: {0}", "ダウンロード方式を設定：{0}" } }
        };
    }
}
