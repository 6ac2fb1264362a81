/*
 * Signs a player in to Minecraft through the Microsoft device-code login and Xbox Live.
 * DeviceCodeStart gets a code to show the user, and DeviceCodePoll polls until the user approves.
 * Both DeviceCodePoll and the refresh_token overload of EnsureAccessToken pass the resulting
 * Microsoft token to XboxChainAsync. XboxChainAsync requests user, device and title tokens, then
 * an XSTS token, trades that for a Minecraft access token and reads the profile. The Xbox requests
 * are signed with a fresh ECDSA P-256 key held by XblProver, whose public JWK also travels in the
 * request bodies. The Account overload wraps refreshing in a per-name cache guarded by _cacheLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CaldeVan
{
    // ---------------------------------------------------------------------
    //  微软账号登录（设备码）+ Minecraft 正版认证
    //
    //  流程：
    //    1) 向 login.live.com 请求设备码，让用户打开 microsoft.com/link 输入。
    //    2) 轮询拿到 MSA 令牌（含 refresh_token）。
    //    3) 依次换 XBL 用户令牌、设备令牌、title 令牌 → XSTS
    //       → Minecraft 访问令牌。
    //    4) 用 Minecraft 访问令牌拉取玩家档案（用户名 + UUID）。
    // ---------------------------------------------------------------------
    internal static class MsaAuth
    {
        /// <summary>
        /// Sent as client_id by the device-code, poll and refresh requests; the poll also repeats
        /// it in the query string.
        /// </summary>
        const string ClientId = "00000000441cc96b";
        /// <summary>
        /// Sent with the device-code and refresh requests, but not with the poll.
        /// </summary>
        const string Scope = "service::user.auth.xboxlive.com::MBI_SSL";
        const string DeviceCodeUrl = "https://login.live.com/oauth20_connect.srf";
        const string TokenUrl = "https://login.live.com/oauth20_token.srf";
        const string UserAuthUrl = "https://user.auth.xboxlive.com/user/authenticate";
        const string DeviceAuthUrl = "https://device.auth.xboxlive.com/device/authenticate";
        const string TitleAuthUrl = "https://title.auth.xboxlive.com/title/authenticate";
        const string XstsUrl = "https://xsts.auth.xboxlive.com/xsts/authorize";
        const string McLoginUrl = "https://api.minecraftservices.com/authentication/login_with_xbox";
        const string McProfileUrl = "https://api.minecraftservices.com/minecraft/profile";

        // XBL 请求客户端。
        static readonly HttpClient XblClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(60)
        };

        /// <summary>
        /// Sets the user agent once on DefaultRequestHeaders, so it goes out with every XblPost
        /// request; the Minecraft and login.live calls go through Http instead.
        /// </summary>
        static MsaAuth()
        {
            XblClient.DefaultRequestHeaders.UserAgent.ParseAdd(
                "MinecraftLauncher/2.2.10675");
        }

        // 登录结果中间模型
        public class MsaAccount
        {
            /// <summary>
            /// Holds the Minecraft access token from XboxChainAsync, not the Microsoft token.
            /// </summary>
            public string AccessToken;
            public string RefreshToken;
            public string Name;
            public string Uuid;
            /// <summary>
            /// Set from the Minecraft expires_in, or one hour when that is not positive; the cache
            /// reuses a token only while more than 10 minutes remain.
            /// </summary>
            public DateTime ExpiresUtc;
        }

        /// <summary>
        /// The 5 and 900 defaults only matter for instances not built by DeviceCodeStart, which
        /// assigns both fields from the response.
        /// </summary>
        public class DeviceCode
        {
            /// <summary>
            /// Code is the device_code sent on every poll, while UserCode is the text shown to the
            /// user.
            /// </summary>
            public string Code;
            public string UserCode;
            public string VerifyUrl;
            public int Interval = 5;
            public int ExpiresIn = 900;
        }

        /// <summary>
        /// Any exception from parsing is swallowed and returned as null, so callers test for null
        /// instead of catching.
        /// </summary>
        static Json.SafeDict ParseJson(string s)
        {
            try { return Json.D(Json.Parse(s)); }
            catch { return null; }
        }

        // ---------------------------- 设备码步骤 ----------------------------
        public static async Task<DeviceCode> DeviceCodeStart()
        {
            string resp = await Http.PostFormAsync(DeviceCodeUrl,
                "scope=" + Uri.EscapeDataString(Scope)
                + "&client_id=" + ClientId
                + "&response_type=device_code");
            Json.SafeDict d = ParseJson(resp);
            // A body that is not JSON is reported through Snip; a JSON error prefers
            // error_description and falls back to error.
            if (d == null || d.ContainsKey("error"))
                throw new Exception(d != null
                    ? (Json.S(d["error_description"]) ?? Json.S(d["error"]))
                    : ("设备码请求失败: " + Snip(resp)));
            // interval and expires_in are narrowed from long to int here.
            return new DeviceCode
            {
                Code = Json.S(d["device_code"]),
                UserCode = Json.S(d["user_code"]),
                VerifyUrl = Json.S(d["verification_uri"]),
                Interval = (int)Json.L(d["interval"]),
                ExpiresIn = (int)Json.L(d["expires_in"]),
            };
        }

        /// <summary>
        /// Returns null when cancelled or when the code expires, throws on any other server error,
        /// and otherwise returns the full account from XboxChainAsync.
        /// </summary>
        public static async Task<MsaAccount> DeviceCodePoll(
            DeviceCode dc, Func<bool> cancelled, Action<string> onNote)
        {
            // The deadline comes from the code's lifetime, e.g. ExpiresIn 900 ends polling 15
            // minutes after the call.
            DateTime deadline = DateTime.UtcNow.AddSeconds(dc.ExpiresIn);
            while (DateTime.UtcNow < deadline)
            {
                // Cancellation is checked before and after the wait, so closing the dialog during
                // the delay sends no further request.
                if (cancelled()) return null;
                // Waits at least 2 seconds: an Interval of 5 gives 5000 ms, and 0 or 1 gives 2000
                // ms.
                await Task.Delay(Math.Max(2, dc.Interval) * 1000);
                if (cancelled()) return null;
                string resp = await Http.PostFormAsync(
                    TokenUrl + "?client_id=" + ClientId,
                    "client_id=" + ClientId
                    + "&device_code=" + Uri.EscapeDataString(dc.Code)
                    + "&grant_type="
                    + Uri.EscapeDataString(
                        "urn:ietf:params:oauth:grant-type:device_code"));
                Json.SafeDict d = ParseJson(resp);
                // A reply that is not JSON is treated like a pending one and polled again.
                if (d == null) continue;
                if (d.ContainsKey("access_token"))
                {
                    string msToken = Json.S(d["access_token"]);
                    string refresh = Json.S(d["refresh_token"]);
                    // Exceptions from the Xbox chain are not caught here and reach the caller.
                    return await XboxChainAsync(msToken, refresh);
                }
                string err = Json.S(d["error"]);
                if (err == "authorization_pending") continue;
                // slow_down adds 3 seconds on top of the next regular wait; dc.Interval itself is
                // left unchanged.
                if (err == "slow_down") { await Task.Delay(3000); continue; }
                // Any other error code ends polling with the server's description, or the bare
                // code when there is none.
                throw new Exception(Json.S(d["error_description"]) ?? err);
            }
            return null;
        }

        /// <summary>
        /// 用 refresh_token 交换新 access_token，并重新完成 XBL→XSTS→MC token
        /// + 拉档案整条链。
        /// 失败返回 null（如 refresh_token 失效 → 需重新登录）。
        /// </summary>
        public static MsaAccount EnsureAccessToken(string refreshToken)
        {
            // Blocks the calling thread on the async calls; any failure, including an exception
            // thrown inside the Xbox chain, becomes null.
            try
            {
                string resp = Http.PostFormAsync(TokenUrl,
                    "scope=" + Uri.EscapeDataString(Scope)
                    + "&client_id=" + ClientId
                    + "&grant_type=refresh_token"
                    + "&refresh_token=" + Uri.EscapeDataString(refreshToken))
                    .GetAwaiter().GetResult();
                Json.SafeDict d = ParseJson(resp);
                // A reply without access_token means the refresh token was rejected, and null
                // tells the caller to log in again.
                if (d == null || !d.ContainsKey("access_token")) return null;
                string msToken = Json.S(d["access_token"]);
                // Keeps the old refresh token when the reply does not include a new one.
                string newRefresh = Json.S(d["refresh_token"]) ?? refreshToken;
                return XboxChainAsync(msToken, newRefresh)
                    .GetAwaiter().GetResult();
            }
            catch { return null; }
        }

        // ------------------ 多账号支持：按玩家名刷新（带缓存） -------------------
        /// <summary>
        /// 用账号的 Minecraft token 做"有效期内复用"缓存；缓存没有或临近
        /// 过期时回退到刷新 refresh_token。刷新失败时再退回缓存的旧 token。
        /// </summary>
        private static readonly object _cacheLock = new object();
        /// <summary>
        /// Keys are player names compared case-insensitively. Entries are only written after a
        /// successful refresh and are never removed here.
        /// </summary>
        private static readonly Dictionary<string, MsaAccount> _cache =
            new Dictionary<string, MsaAccount>(
                StringComparer.OrdinalIgnoreCase);

        public static MsaAccount EnsureAccessToken(Account acc)
        {
            // A null account or an empty name returns null without any network call.
            if (acc == null || string.IsNullOrEmpty(acc.Name)) return null;

            // 1) 缓存里有效期内的 token：直接复用（省一次 refresh HTTP）。
            lock (_cacheLock)
            {
                MsaAccount c;
                // The 10-minute margin means a token expiring 8 minutes from now counts as stale
                // and is refreshed.
                if (_cache.TryGetValue(acc.Name, out c)
                    && c.ExpiresUtc > DateTime.UtcNow.AddMinutes(10))
                {
                    // Returns a copy, so callers cannot change the cached entry; RefreshToken
                    // comes from the account, not from the cache.
                    return new MsaAccount
                    {
                        AccessToken = c.AccessToken,
                        RefreshToken = acc.Refresh,
                        Name = c.Name,
                        Uuid = c.Uuid,
                        ExpiresUtc = c.ExpiresUtc
                    };
                }
            }

            // 2) 缓存没有或快到期 → 尝试刷新（慢路径）。
            MsaAccount fresh = null;
            // The string overload already returns null on failure, and this catch also absorbs
            // anything it might throw.
            try { fresh = EnsureAccessToken(acc.Refresh); } catch { }

            if (fresh != null)
            {
                // The fresh instance is both cached and returned, unlike the two cache paths,
                // which hand out copies.
                lock (_cacheLock) { _cache[acc.Name] = fresh; }
                return fresh;
            }

            // 3) 刷新失败 → 退回缓存里的旧 token；没有缓存才返回 null。
            lock (_cacheLock)
            {
                MsaAccount stale;
                // The stale token may already be past ExpiresUtc; it is returned anyway, with that
                // time unchanged.
                if (_cache.TryGetValue(acc.Name, out stale))
                {
                    return new MsaAccount
                    {
                        AccessToken = stale.AccessToken,
                        RefreshToken = acc.Refresh,
                        Name = stale.Name,
                        Uuid = stale.Uuid,
                        ExpiresUtc = stale.ExpiresUtc
                    };
                }
            }
            return null;
        }

        // ----------------------- Xbox / Minecraft 链 ------------------------
        static string Snip(string s)
        {
            // Caps text for error messages, e.g. a 1,000-character body becomes its first 300
            // characters plus "...".
            if (string.IsNullOrEmpty(s)) return "(空响应)";
            return s.Length > 300 ? s.Substring(0, 300) + "..." : s;
        }

        static string TokenInfo(string t)
        {
            if (string.IsNullOrEmpty(t)) return "token为空";
            // Only the length and kind of the token go into the message. A dotted token reports
            // its segment count, e.g. "a.b.c" gives 3 segments.
            string kind = t.StartsWith("eyJ") ? "JWT"
                : t.Contains(".") ? ("分段ticket(" + t.Split('.').Length + "段)")
                : "紧凑ticket";
            return "token长度=" + t.Length + ", 类型=" + kind;
        }

        /// <summary>
        /// Keeps status and raw body next to the parsed JSON, which is null for a non-JSON body, so
        /// errors can quote what the server sent.
        /// </summary>
        sealed class Resp { public int Status; public string Body; public Json.SafeDict D; }

        // ------------------------- Xbox 请求签名 -------------------------

        sealed class XblProver : IDisposable
        {
            public readonly ECDsa Ec;
            public readonly Dictionary<string, object> Jwk;
            /// <summary>
            /// Each instance makes a new P-256 key pair. Jwk carries only the public x and y,
            /// padded to 32 bytes and base64url-encoded, so it matches the key that signs the
            /// requests.
            /// </summary>
            public XblProver()
            {
                Ec = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                ECParameters p = Ec.ExportParameters(true);
                Jwk = new Dictionary<string, object>
                {
                    { "kty", "EC" }, { "crv", "P-256" },
                    { "x", B64Url(Norm32(p.Q.X)) }, { "y", B64Url(Norm32(p.Q.Y)) },
                    { "alg", "ES256" }, { "use", "sig" },
                };
            }

            // 生成 Signature 头（76 字节：版本 + 时间戳 + P1363 签名）。
            public string Sign(string url, string payload)
            {
                // Only the URL path is signed; host and query are left out.
                string path = new Uri(url).AbsolutePath;
                // Timestamp in 100-nanosecond units: Unix seconds plus a fixed offset, multiplied
                // by 10,000,000, so precision is whole seconds.
                var ft = (ulong)((DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                    + 11644473600L) * 10000000L);
                byte[] msg;
                using (var ms = new MemoryStream())
                {
                    // Signed message layout: 4-byte big-endian version 1 and a zero byte, 8-byte
                    // timestamp and a zero byte, then method, path, an empty field and the body,
                    // each followed by a zero byte.
                    WriteBE(ms, 4, 1); ms.WriteByte(0);
                    WriteBE(ms, 8, ft); ms.WriteByte(0);
                    WriteNT(ms, Encoding.UTF8.GetBytes("POST"));
                    WriteNT(ms, Encoding.UTF8.GetBytes(path));
                    WriteNT(ms, new byte[0]);
                    WriteNT(ms, Encoding.UTF8.GetBytes(payload));
                    msg = ms.ToArray();
                }
                byte[] der = Ec.SignData(msg, HashAlgorithmName.SHA256);
                // A 64-byte result is already r followed by s; anything else is treated as DER and
                // converted.
                byte[] sig = der.Length == 64 ? der : DerToP1363(der);
                // Header layout is 4 bytes of version plus 8 bytes of timestamp plus 64 bytes of
                // signature, which makes 76. These are the same version and timestamp that were
                // signed, so the server can rebuild the message.
                var buf = new byte[76];
                using (var bw = new MemoryStream(buf))
                {
                    WriteBE(bw, 4, 1);
                    WriteBE(bw, 8, ft);
                }
                Array.Copy(sig, 0, buf, 12, 64);
                return Convert.ToBase64String(buf);
            }

            public void Dispose() { Ec.Dispose(); }
        }

        /// <summary>
        /// Writes the low n bytes of v, most significant first, e.g. n=4 and v=1 give 00 00 00 01.
        /// </summary>
        static void WriteBE(MemoryStream s, int n, ulong v)
        {
            for (int i = n - 1; i >= 0; i--) s.WriteByte((byte)(v >> (8 * i)));
        }

        /// <summary>
        /// An empty array still writes one zero byte, which is how the empty field in the signed
        /// message is produced.
        /// </summary>
        static void WriteNT(MemoryStream s, byte[] b)
        {
            s.Write(b, 0, b.Length);
            s.WriteByte(0);
        }

        static string B64Url(byte[] b)
        {
            // Base64url without padding, e.g. 32 bytes give 44 characters with one '=', trimmed to
            // 43.
            return Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Fits a big-endian coordinate into exactly 32 bytes. A 31-byte input is copied to offset
        /// 1 behind a zero, and a 33-byte input loses its first byte.
        /// </summary>
        static byte[] Norm32(byte[] v)
        {
            var r = new byte[32];
            int src = Math.Max(0, v.Length - 32);
            int dst = Math.Max(0, 32 - v.Length);
            Array.Copy(v, src, r, dst, Math.Min(32, v.Length));
            return r;
        }

        // 把 ECDSA 的 DER SEQUENCE{r,s} 转为 IEEE P1363（r、s 各 32 字节）。
        static byte[] DerToP1363(byte[] der)
        {
            // Layout read: der[0..1] is the SEQUENCE header, r's INTEGER header starts at 2 with
            // its length at 3, and s's header follows r's bytes; each length is read from one
            // byte.
            int p = 2;
            int rl = der[p + 1];
            int spos = p + 2 + rl;
            int sl = der[spos + 1];
            var out64 = new byte[64];
            PutInt(der, p + 2, rl, out64, 0);
            PutInt(der, spos + 2, sl, out64, 32);
            return out64;
        }

        /// <summary>
        /// Drops leading zero bytes but keeps at least one, then right-aligns into a 32-byte slot.
        /// A 33-byte r starting with 00 fills the slot exactly, and a 31-byte r lands at offset 1.
        /// </summary>
        static void PutInt(byte[] src, int off, int len, byte[] dst, int dstOff)
        {
            int i = 0;
            while (i < len - 1 && src[off + i] == 0) i++;
            int n = Math.Min(32, len - i);
            Array.Copy(src, off + i, dst, dstOff + (32 - n), n);
        }

        // 单次带签名的 Xbox POST。
        static async Task<Resp> XblPost(string url, XblProver prover, string body)
        {
            // The request goes to Http.Map(url), but the signature is computed from the path of
            // the unmapped url.
            using (var req = new HttpRequestMessage(HttpMethod.Post, Http.Map(url)))
            {
                req.Content = new StringContent(body, Encoding.UTF8, "application/json");
                req.Headers.TryAddWithoutValidation("x-xbl-contract-version", "2");
                // Signing happens per request, so each call carries a current timestamp.
                req.Headers.TryAddWithoutValidation("signature", prover.Sign(url, body));
                req.Headers.TryAddWithoutValidation("Cache-Control", "no-store, must-revalidate, no-cache");
                req.Headers.TryAddWithoutValidation("accept", "application/json");
                using (HttpResponseMessage resp = await XblClient.SendAsync(req))
                {
                    string s = await resp.Content.ReadAsStringAsync();
                    // Non-success statuses are returned rather than thrown; callers judge success
                    // by whether a Token is present.
                    return new Resp { Status = (int)resp.StatusCode, Body = s, D = ParseJson(s) };
                }
            }
        }

        /// <summary>
        /// Either returns a complete account or throws a message naming the failed step; it never
        /// returns null.
        /// </summary>
        private static async Task<MsaAccount> XboxChainAsync(string msToken, string refreshToken)
        {
            // Stays empty when XSTS returns no xui claim, in which case the identity token starts
            // "XBL3.0 x=;".
            string uhs = "";
            string xsts;
            // One prover signs all four Xbox requests and supplies the ProofKey in three of them;
            // it is disposed before the Minecraft calls, which are not signed.
            using (var prover = new XblProver())
            {
                // ① Xbox 用户令牌。
                Resp user = await XblPost(UserAuthUrl, prover, Json.Dump(new Dictionary<string, object>
                {
                    {"RelyingParty","http://auth.xboxlive.com"},{"TokenType","JWT"},
                    {"Properties", new Dictionary<string, object>{
                        {"AuthMethod","RPS"},
                        {"SiteName","user.auth.xboxlive.com"},
                        {"RpsTicket","t="+msToken} }} }));
                // Only the user step adds TokenInfo about the Microsoft token to its error.
                string userToken = user.D == null ? null : Json.S(user.D["Token"]);
                if (userToken == null)
                    throw new Exception("XBL 用户认证失败 (HTTP " + user.Status + "): "
                        + Snip(user.Body) + "  [" + TokenInfo(msToken) + "]");

                // ② 设备令牌。
                Resp dv = await XblPost(DeviceAuthUrl, prover, Json.Dump(new Dictionary<string, object>
                {
                    { "Properties", new Dictionary<string, object>
                    {
                        { "AuthMethod", "ProofOfPossession" },
                        { "Id", "{" + Guid.NewGuid().ToString() + "}" },
                        { "DeviceType", "Nintendo" },
                        { "SerialNumber", "{" + Guid.NewGuid().ToString() + "}" },
                        { "Version", "0.0.0" },
                        { "ProofKey", prover.Jwk },
                    } },
                    { "RelyingParty", "http://auth.xboxlive.com" },
                    { "TokenType", "JWT" },
                }));
                // Id and SerialNumber are new random GUIDs in braces on every chain.
                string deviceToken = dv.D == null ? null : Json.S(dv.D["Token"]);
                if (deviceToken == null)
                    throw new Exception("XBL 设备认证失败 (HTTP " + dv.Status + "): "
                        + Snip(dv.Body));

                // ③ 称谓令牌（title）。
                Resp tt = await XblPost(TitleAuthUrl, prover, Json.Dump(new Dictionary<string, object>
                {
                    { "Properties", new Dictionary<string, object>
                    {
                        { "AuthMethod", "RPS" },
                        { "DeviceToken", deviceToken },
                        { "RpsTicket", "t=" + msToken },
                        { "SiteName", "user.auth.xboxlive.com" },
                        { "ProofKey", prover.Jwk },
                    } },
                    { "RelyingParty", "http://auth.xboxlive.com" },
                    { "TokenType", "JWT" },
                }));
                // The title request combines the device token with the Microsoft ticket.
                string titleToken = tt.D == null ? null : Json.S(tt.D["Token"]);
                if (titleToken == null)
                    throw new Exception("XBL title 认证失败 (HTTP " + tt.Status + "): "
                        + Snip(tt.Body));

                // ④ XSTS 令牌 → uhs（用户哈希）。
                Resp x = await XblPost(XstsUrl, prover, Json.Dump(new Dictionary<string, object>
                {
                    { "RelyingParty", "rp://api.minecraftservices.com/" },
                    { "TokenType", "JWT" },
                    { "Properties", new Dictionary<string, object>
                    {
                        { "UserTokens", new object[] { userToken } },
                        { "DeviceToken", deviceToken },
                        { "TitleToken", titleToken },
                        { "ProofKey", prover.Jwk },
                        { "SandboxId", "RETAIL" },
                    } },
                }));
                // XSTS combines the user, device and title tokens; without a Token the chain stops
                // here.
                xsts = x.D == null ? null : Json.S(x.D["Token"]);
                if (xsts == null)
                {
                    // XErr is added to the message only when it is positive.
                    long code = x.D != null ? Json.L(x.D["XErr"]) : 0;
                    throw new Exception("XSTS 认证失败 (HTTP " + x.Status + "): "
                        + (code > 0 ? "XErr=" + code + " " : "") + Snip(x.Body));
                }
                // The user hash is read from DisplayClaims.xui[0].uhs.
                Json.SafeDict dc = Json.D(x.D["DisplayClaims"]);
                object[] xui = dc != null ? Json.A(dc["xui"]) : null;
                if (xui != null && xui.Length > 0)
                    uhs = Json.S(Json.D(xui[0])["uhs"]) ?? "";
            }

            // ⑤ Minecraft 令牌
            string mcJson = await Http.PostJsonAsync(McLoginUrl,
                Json.Dump(new Dictionary<string, object>
                {
                    {"identityToken","XBL3.0 x="+uhs+";"+xsts}
                }), null);
            // The identity token is sent as "XBL3.0 x=<uhs>;<xsts>".
            Json.SafeDict md = ParseJson(mcJson);
            string mcToken = md == null ? null : Json.S(md["access_token"]);
            if (mcToken == null)
                throw new Exception("Minecraft 认证失败: " + Snip(mcJson));
            // Kept for ExpiresUtc; values of 0 or less fall back to 3600 seconds below.
            long expiresIn = Json.L(md["expires_in"]);

            // ⑥ 玩家档案
            string profJson = await Http.GetStringAuthAsync(McProfileUrl, mcToken);
            Json.SafeDict pd = ParseJson(profJson);
            string pid = pd == null ? null : Json.S(pd["id"]);
            string pname = pd == null ? null : Json.S(pd["name"]);
            // With neither id nor name the message suggests the account does not own the game; a
            // name without an id gets the plain message.
            if (pid == null)
                throw new Exception(pname == null
                    ? "获取档案失败(账号可能没有购买 Minecraft): " + Snip(profJson)
                    : "获取档案失败: " + Snip(profJson));

            var acc = new MsaAccount
            {
                AccessToken = mcToken,
                RefreshToken = refreshToken,
                Name = pname,
                Uuid = pid,
            };
            // e.g. expires_in 86400 sets expiry one day from now, and a missing value gives one
            // hour.
            acc.ExpiresUtc = DateTime.UtcNow.AddSeconds(
                expiresIn > 0 ? expiresIn : 3600);
            return acc;
        }
    }
}
