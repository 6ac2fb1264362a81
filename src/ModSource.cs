/*
 * Builds search and version-list requests for Modrinth's v2 API or CurseForge's v1 API, fetches
 * them synchronously and maps the JSON through the Json helpers into ModHit and ModFile lists.
 * Search and Files pick the branch from src, and any value other than "curseforge" takes Modrinth.
 * CurseForge requests go through CfGet, which has a second host to fall back on. Each call blocks
 * on its HTTP request and lets exceptions propagate, so callers run it off the UI thread and catch
 * there.
 */
using System;
using System.Collections.Generic;

namespace CaldeVan
{
    // 统一的 Mod 搜索 + 版本列表（Modrinth / CurseForge）。
    //  · 全部只读；返回 ModHit.Id = 项目 id，ModFile.Url = 文件下载 URL。
    internal static class ModSource
    {
        /// <summary>
        /// Id is the project id that Files later takes as modId for the same source; Downloads is
        /// already shortened by Fmt.
        /// </summary>
        public sealed class ModHit
        {
            public string Id;       // 数据源项目 id
            public string Name;
            public string Author;
            public string Downloads;
            public string Desc;
        }
        /// <summary>
        /// Url's last path segment also becomes the saved file name in ModDialog.
        /// </summary>
        public sealed class ModFile
        {
            public string Url;      // 下载地址
            public string Name;     // 下拉框显示文本（版本号等）
        }

        public static List<ModHit> Search(string type, string src, string q, string mc, string loader)
        {
            return src == "curseforge" ? SearchCf(type, q, mc, loader) : SearchModrinth(type, q, mc, loader);
        }

        /// <summary>
        /// The CurseForge branch drops type and loader; only the Modrinth branch filters files by loader.
        /// </summary>
        public static List<ModFile> Files(string type, string src, string modId, string mc, string loader)
        {
            return src == "curseforge" ? FilesCf(modId, mc) : FilesModrinth(type, modId, mc, loader);
        }

        /// <summary>
        /// Maps dialog type keys to Modrinth project_type values. An unknown type falls back to
        /// "mod" in SearchModrinth.
        /// </summary>
        private static readonly Dictionary<string, string> ModrinthTypes =
            new Dictionary<string, string>
            {
                { "mod", "mod" }, { "modpack", "modpack" }, { "resourcepack", "resourcepack" }, { "shader", "shader" }
            };
        /// <summary>
        /// CurseForge class ids per content type, sent as classId by SearchCf; a type not in the
        /// map leaves classId at 0.
        /// </summary>
        private static readonly Dictionary<string, int> CfClass =
            new Dictionary<string, int>
            {
                { "mod", 6 }, { "modpack", 4471 }, { "resourcepack", 12 }, { "shader", 6552 }
            };
        /// <summary>
        /// Loader names as produced by SelLoader, mapped to modLoaderFilter ids; a name not listed
        /// adds no filter.
        /// </summary>
        private static readonly Dictionary<string, int> CfLoaderIds =
            new Dictionary<string, int>
            {
                { "forge", 1 }, { "quilt", 4 }, { "fabric", 5 }, { "neoforge", 6 }
            };

        // CurseForge API v1：先走 mcimirror 镜像，失败再走 api.curse.tools。
        private static string CfGet(string path)
        {
            // Any exception from the first host triggers one retry on the second, and an exception
            // from that retry reaches the caller. GetAwaiter().GetResult() rethrows the original
            // exception rather than an AggregateException.
            try
            {
                return Http.GetStringAsync("https://mod.mcimirror.top/curseforge/v1" + path).GetAwaiter().GetResult();
            }
            catch
            {
                return Http.GetStringAsync("https://api.curse.tools/v1/cf" + path).GetAwaiter().GetResult();
            }
        }

        // ---------- Modrinth ----------

        private static List<ModHit> SearchModrinth(string type, string q, string mc, string loader)
        {
            string projType;
            ModrinthTypes.TryGetValue(type, out projType);
            // Each filter is its own inner array of the facets JSON, so results must match all of
            // them; for type "shader" and version "1.20.1" with no loader the value is
            // [["project_type:shader"],["versions:1.20.1"]].
            var facets = new List<string> { "[\"project_type:" + (projType ?? "mod") + "\"]" };
            if (!string.IsNullOrEmpty(mc)) facets.Add("[\"versions:" + mc + "\"]");
            if (!string.IsNullOrEmpty(loader)) facets.Add("[\"categories:" + loader + "\"]");

            // An empty query sorts by downloads and omits the query parameter; otherwise results
            // are ranked by relevance. At most 50 hits are asked for.
            string url = "https://api.modrinth.com/v2/search?limit=50&index=" + (string.IsNullOrEmpty(q) ? "downloads" : "relevance")
                + (string.IsNullOrEmpty(q) ? "" : "&query=" + Uri.EscapeDataString(q))
                + "&facets=" + Uri.EscapeDataString("[" + string.Join(",", facets) + "]");
            var root = Json.D(Json.Parse(Http.GetStringAsync(url).GetAwaiter().GetResult()));
            // A missing hits array yields an empty list rather than an error.
            var hitsArr = Json.A(root["hits"]) ?? new object[0];

            var result = new List<ModHit>();
            foreach (var h in hitsArr)
            {
                var d = Json.D(h);
                if (d == null) continue;
                result.Add(new ModHit
                {
                    Id = Json.S(d["project_id"]), Name = Json.S(d["title"]),
                    Author = Json.S(d["author"]), Downloads = Fmt(Json.L(d["downloads"])), Desc = Json.S(d["description"])
                });
            }
            return result;
        }

        private static List<ModFile> FilesModrinth(string type, string projectId, string mc, string loader)
        {
            // With no loader chosen, a mod or modpack asks for all four loaders, so files for any
            // of them are listed; other types send no loader, as their versions carry other ones.
            string ldrs = !string.IsNullOrEmpty(loader) ? "[\"" + loader + "\"]"
                : (type == "mod" || type == "modpack") ? "[\"fabric\",\"forge\",\"quilt\",\"neoforge\"]" : null;
            var qs = new List<string>();
            if (ldrs != null) qs.Add("loaders=" + Uri.EscapeDataString(ldrs));
            if (!string.IsNullOrEmpty(mc)) qs.Add("game_versions=" + Uri.EscapeDataString("[\"" + mc + "\"]"));

            // Parameters are optional: a shader with no version chosen ends the URL at "version?"
            // with nothing after it.
            string url = "https://api.modrinth.com/v2/project/" + projectId + "/version?" + string.Join("&", qs);
            var arr = Json.A(Json.Parse(Http.GetStringAsync(url).GetAwaiter().GetResult())) ?? new object[0];

            var result = new List<ModFile>();
            foreach (var v in arr)
            {
                var d = Json.D(v);
                if (d == null) continue;
                string ver = Json.S(d["version_number"]);
                string primary = PrimaryFile(Json.A(d["files"]));
                // Versions with no usable file URL are left out of the list.
                if (!string.IsNullOrEmpty(primary)) result.Add(new ModFile { Name = ver, Url = primary });
            }
            return result;
        }

        /// <summary>
        /// Returns the URL of the first file flagged primary, else the first file's URL; for [A,
        /// B(primary)] it returns B's URL. A null or empty array gives null.
        /// </summary>
        private static string PrimaryFile(object[] files)
        {
            if (files == null || files.Length == 0) return null;
            string first = null;
            foreach (var f in files)
            {
                var fd = Json.D(f); if (fd == null) continue;
                string u = Json.S(fd["url"]);
                if (Json.B(fd["primary"])) return u;
                if (first == null) first = u;
            }
            return first;
        }

        // ---------- CurseForge ----------
        private static List<ModHit> SearchCf(string type, string q, string mc, string loader)
        {
            int classId;
            // A null type is searched as a mod; a type not in CfClass sends classId 0.
            CfClass.TryGetValue(type ?? "mod", out classId);

            string path = "/mods/search?gameId=432&classId=" + classId + "&sortField=2&sortOrder=desc&pageSize=50";
            if (!string.IsNullOrEmpty(q)) path += "&searchFilter=" + Uri.EscapeDataString(q);
            if (!string.IsNullOrEmpty(mc)) path += "&gameVersion=" + Uri.EscapeDataString(mc);
            int loaderId;
            if (!string.IsNullOrEmpty(loader) && CfLoaderIds.TryGetValue(loader, out loaderId))
                path += "&modLoaderFilter=" + loaderId;

            var root = Json.D(Json.Parse(CfGet(path)));
            var data = Json.A(root["data"]) ?? new object[0];

            var result = new List<ModHit>();
            foreach (var o in data)
            {
                var d = Json.D(o); if (d == null) continue;
                var authors = Json.A(d["authors"]);
                string author = null;
                // Only the first listed author is shown.
                if (authors != null && authors.Length > 0) author = Json.S(Json.D(authors[0])["name"]);

                result.Add(new ModHit
                {
                    Id = Json.S(d["id"]) ?? Json.L(d["id"]).ToString(),
                    Name = Json.S(d["name"]), Author = author,
                    Downloads = Fmt(Json.L(d["downloadCount"])), Desc = Json.S(d["summary"])
                });
            }
            return result;
        }

        private static List<ModFile> FilesCf(string modId, string mc)
        {
            // Only one page of at most 100 files is requested.
            string path = "/mods/" + modId + "/files?pageSize=100";
            if (!string.IsNullOrEmpty(mc)) path += "&gameVersion=" + Uri.EscapeDataString(mc);

            var root = Json.D(Json.Parse(CfGet(path)));
            var data = Json.A(root["data"]) ?? new object[0];

            var result = new List<ModFile>();
            foreach (var o in data)
            {
                var d = Json.D(o); if (d == null) continue;
                string fid = Json.L(d["id"]).ToString();
                string dlUrl = Json.S(d["downloadUrl"]);
                if (string.IsNullOrEmpty(dlUrl))
                    dlUrl = "https://www.curseforge.com/api/v1/mods/" + modId + "/files/" + fid + "/download";
                // displayName is preferred; fileName is used when it is missing.
                string name = Json.S(d["displayName"]) ?? Json.S(d["fileName"]);
                result.Add(new ModFile { Name = name, Url = dlUrl });
            }
            return result;
        }

        /// <summary>
        /// Shortens a count to at most one decimal place in the current culture's format: 1234567
        /// gives "1.2M", 1500 gives "1.5K" and 999 stays "999"; 1000 gives "1K" because "0.#" drops
        /// a zero decimal.
        /// </summary>
        private static string Fmt(long n)
        {
            if (n >= 1000000) return (n / 1000000.0).ToString("0.#") + "M";
            if (n >= 1000) return (n / 1000.0).ToString("0.#") + "K";
            return n.ToString();
        }
    }
}
