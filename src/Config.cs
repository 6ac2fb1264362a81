/*
 * Loads and saves the program's settings (language, game folder and signed-in accounts) as one
 * JSON object in config.json beside the executable. Load starts from a new Config with its
 * defaults and overwrites only what the file holds. Save writes every field back in the same key
 * names that Load reads.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CaldeVan
{
    /// <summary>A signed-in Microsoft account as kept in the settings.</summary>
    internal sealed class Account
    {
        public string Name;
        public string Uuid;
        public string Refresh;
    }

    /// <summary>The settings: language, game folder and accounts, in one JSON file beside the program.</summary>
    internal sealed class Config
    {
        /// <summary>
        /// BaseDirectory is the program's own folder, so both the settings file and the default
        /// game folder sit next to the executable.
        /// </summary>
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string FilePath = Path.Combine(Dir, "config.json");

        public string Lang;
        public string GameDir = Path.Combine(Dir, ".minecraft");
        public List<Account> Accounts = new List<Account>();

        /// <summary>A missing file gives the defaults.</summary>
        public static Config Load()
        {
            var cfg = new Config();
            if (!File.Exists(FilePath)) return cfg;
            Json.SafeDict d = Json.D(Json.Parse(File.ReadAllText(FilePath)));
            cfg.Lang = Json.S(d["lang"]);
            // An absent or non-string "gameDir" keeps the default folder, while "lang" has no
            // fallback and stays null.
            cfg.GameDir = Json.S(d["gameDir"]) ?? cfg.GameDir;
            // A missing or non-array "accounts" value gives an empty account list.
            foreach (object o in Json.A(d["accounts"]) ?? new object[0])
            {
                Json.SafeDict a = Json.D(o);
                cfg.Accounts.Add(new Account { Name = Json.S(a["name"]), Uuid = Json.S(a["uuid"]), Refresh = Json.S(a["refresh"]) });
            }
            return cfg;
        }

        public void Save()
        {
            var accounts = new List<object>();
            foreach (Account a in Accounts)
                accounts.Add(new Dictionary<string, object> { { "name", a.Name }, { "uuid", a.Uuid }, { "refresh", a.Refresh } });
            // The whole file is replaced on each save; accounts go out as plain dictionaries so
            // the serializer writes objects with the keys Load expects.
            File.WriteAllText(FilePath, Json.Dump(new Dictionary<string, object>
            {
                { "lang", Lang }, { "gameDir", GameDir }, { "accounts", accounts },
            }));
        }
    }
}
