using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace CaldeVan
{
    /// <summary>
    /// JSON through the framework's JavaScriptSerializer: objects come back as dictionaries,
    /// arrays as object[], numbers as int, long or decimal.
    /// </summary>
    internal static class Json
    {
        static readonly JavaScriptSerializer Ser = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        /// <summary>An object whose indexer gives null for a missing key instead of throwing.</summary>
        public sealed class SafeDict
        {
            readonly IDictionary<string, object> _d;
            public SafeDict(IDictionary<string, object> d) { _d = d; }
            public object this[string key] { get { object v; return _d.TryGetValue(key, out v) ? v : null; } }
            public bool ContainsKey(string key) { return _d.ContainsKey(key); }
        }

        public static object Parse(string s) { return Ser.DeserializeObject(s); }

        public static string Dump(object o) { return Ser.Serialize(o); }

        public static SafeDict D(object o)
        {
            var d = o as IDictionary<string, object>;
            return d == null ? null : new SafeDict(d);
        }

        /// <summary>The string itself; a number, bool or anything else gives null.</summary>
        public static string S(object o) { return o as string; }

        /// <summary>Any number as long; anything else gives 0.</summary>
        public static long L(object o)
        {
            if (o is int || o is long || o is decimal || o is double) return Convert.ToInt64(o);
            return 0;
        }

        public static object[] A(object o) { return o as object[]; }

        public static bool B(object o) { return o is bool && (bool)o; }
    }
}
