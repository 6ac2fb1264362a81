using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace CaldeVan
{
    /// <summary>
    /// The program's web requests, on one shared HttpClient. The plain GETs throw on a non-success
    /// status; the calls that send a body or a token return the body whatever the status, because
    /// their callers read the error bodies.
    /// </summary>
    internal static class Http
    {
        static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// With LAUNCHER_API set to a base such as http://127.0.0.1:8765, scheme://HOST/REST goes to
        /// BASE/HOST/REST; unset, the URL is left as it is.
        /// </summary>
        public static string Map(string url)
        {
            string api = Environment.GetEnvironmentVariable("LAUNCHER_API");
            if (string.IsNullOrEmpty(api)) return url;
            return api.TrimEnd('/') + "/" + url.Substring(url.IndexOf("://", StringComparison.Ordinal) + 3);
        }

        static async Task<HttpResponseMessage> Get(string url)
        {
            HttpResponseMessage resp = await Client.GetAsync(Map(url));
            resp.EnsureSuccessStatusCode();
            return resp;
        }

        public static async Task<string> GetStringAsync(string url)
        {
            using (var resp = await Get(url))
                return await resp.Content.ReadAsStringAsync();
        }

        public static async Task<byte[]> GetBytesAsync(string url)
        {
            using (var resp = await Get(url))
                return await resp.Content.ReadAsByteArrayAsync();
        }

        /// <summary>Sends the request, with a Bearer token when one is given, and returns the body.</summary>
        static async Task<string> Send(HttpMethod method, string url, HttpContent content, string token)
        {
            using (var req = new HttpRequestMessage(method, Map(url)) { Content = content })
            {
                if (token != null) req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                using (var resp = await Client.SendAsync(req))
                    return await resp.Content.ReadAsStringAsync();
            }
        }

        public static Task<string> PostFormAsync(string url, string form)
        {
            return Send(HttpMethod.Post, url, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded"), null);
        }

        public static Task<string> PostJsonAsync(string url, string json, string token)
        {
            return Send(HttpMethod.Post, url, new StringContent(json, Encoding.UTF8, "application/json"), token);
        }

        public static Task<string> GetStringAuthAsync(string url, string token)
        {
            return Send(HttpMethod.Get, url, null, token);
        }

        public static Task<string> PutJsonAsync(string url, string json, string token)
        {
            return Send(HttpMethod.Put, url, new StringContent(json, Encoding.UTF8, "application/json"), token);
        }

        public static Task<string> DeleteAuthAsync(string url, string token)
        {
            return Send(HttpMethod.Delete, url, null, token);
        }

        /// <summary>Posts the fields and the file as multipart/form-data; the file goes in the part named "file".</summary>
        public static Task<string> PostMultipartAsync(string url, string token, Dictionary<string, string> fields, string file)
        {
            var form = new MultipartFormDataContent();
            foreach (var f in fields) form.Add(new StringContent(f.Value), f.Key);
            var bytes = new ByteArrayContent(File.ReadAllBytes(file));
            bytes.Headers.ContentType = new MediaTypeHeaderValue("image/png");
            form.Add(bytes, "file", Path.GetFileName(file));
            return Send(HttpMethod.Post, url, form, token);
        }

        /// <summary>
        /// Writes the file, creating its folder, and throws on failure. The four trailing arguments
        /// are null from every caller and are not used.
        /// </summary>
        public static async Task<bool> DownloadFileAsync(string url, string path, object unused1, object unused2, object unused3, object unused4)
        {
            byte[] data = await GetBytesAsync(url);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, data);
            return true;
        }
    }
}
