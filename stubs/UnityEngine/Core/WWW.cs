// Stand-in for Unity's WWW and WWWForm (own code, written from the game's callers): real HTTP through HttpClient,
// hosts mapped by GAME_HOSTS ("203.0.113.10=127.0.0.1:8080,other=host:port"), file:// reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromMinutes(5) };
        static Dictionary<string, string> hosts;

        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private volatile bool done;
        private volatile float prog, upProg;
        private byte[] data;
        private string err;
        private Texture2D tex;
        private Dictionary<string, string> respHeaders = new Dictionary<string, string>();

        public string url { get; private set; }

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            // The request is sent to the URL after GAME_HOSTS mapping, and a mapped host always
            // gets the http scheme, while url still returns the address given; Unity sends to the
            // given URL.
            var target = MapUrl(url);
            Task.Run(() => Run(target, postData, headers));
        }

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : prog; } }
        public float uploadProgress { get { return done ? 1f : upProg; } }
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done ? (data ?? new byte[0]) : new byte[0]; } }
        public string text { get { return done && data != null ? Encoding.UTF8.GetString(StripBom(data)) : ""; } }
        public int bytesDownloaded { get { return data == null ? 0 : data.Length; } }
        public Dictionary<string, string> responseHeaders { get { return respHeaders; } }
        public Texture2D texture
        {
            get
            {
                // One texture is made on the first read and returned on every later read. A decode
                // failure is swallowed and leaves the blank 2x2 texture, unlike Unity, which shows
                // an error image.
                if (tex == null)
                {
                    tex = new Texture2D(2, 2);
                    try { if (data != null && data.Length > 0) tex.LoadImage(data); } catch (Exception) { }
                }
                return tex;
            }
        }
        /// <summary>
        /// audioClip and assetBundle give blank instances and never decode the downloaded bytes,
        /// unlike Unity, which builds them from the data.
        /// </summary>
        public AudioClip audioClip { get { return Resources.BlankAsset(typeof(AudioClip)) as AudioClip; } }
        public AssetBundle assetBundle { get { return done && err == null ? Resources.BlankAsset(typeof(AssetBundle)) as AssetBundle : null; } }
        public void Dispose() { try { cts.Cancel(); } catch (Exception) { } }

        static byte[] StripBom(byte[] b)
        {
            return b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? b.Skip(3).ToArray() : b;
        }

        async Task Run(string target, byte[] post, Dictionary<string, string> headers)
        {
            try
            {
                if (target.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    var path = Uri.UnescapeDataString(target.Substring(7));
                    if (File.Exists(path)) data = File.ReadAllBytes(path);
                    else err = "Couldn't open file " + path;
                    return;
                }
                var req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, target);
                // Each request on a connection of its own, closed after it: none is sent on a connection that an
                // HttpListener server is closing (it closes one idle 15 s), nor sent again by HttpClient when that happens.
                req.Headers.ConnectionClose = true;
                if (post != null)
                {
                    req.Content = new ByteArrayContent(post);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null)
                        { req.Content.Headers.Remove("Content-Type"); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                        else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                upProg = 0.5f;
                using (var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    upProg = 1f;
                    prog = 0.1f;
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) respHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    respHeaders["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    long? len = resp.Content.Headers.ContentLength;
                    using (var s = await resp.Content.ReadAsStreamAsync(cts.Token))
                    using (var ms = new MemoryStream())
                    {
                        var buf = new byte[16384];
                        int n;
                        while ((n = await s.ReadAsync(buf, 0, buf.Length, cts.Token)) > 0)
                        {
                            ms.Write(buf, 0, n);
                            if (len.HasValue && len.Value > 0) prog = Math.Min(0.99f, (float)ms.Length / len.Value);
                        }
                        data = ms.ToArray();
                    }
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) { err = "aborted"; }
            catch (Exception ex) { err = ex.InnerException != null ? ex.InnerException.Message : ex.Message; }
            finally { done = true; }
        }

        // GAME_HOSTS: "host=newhost:port,..." ; the URL's host (and port) are replaced, scheme becomes http.
        internal static string MapUrl(string url)
        {
            if (hosts == null)
            {
                var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var pair in (Environment.GetEnvironmentVariable("GAME_HOSTS") ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) h[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                }
                hosts = h;
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u) || u.IsFile) return url;
            if (!hosts.TryGetValue(u.Host, out var to) && !hosts.TryGetValue(u.Authority, out to)) return url;
            var b = new UriBuilder(u) { Scheme = "http" };
            int colon = to.LastIndexOf(':');
            if (colon > 0 && int.TryParse(to.Substring(colon + 1), out var port)) { b.Host = to.Substring(0, colon); b.Port = port; }
            else { b.Host = to; b.Port = 80; }
            return b.Uri.AbsoluteUri;
        }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (var b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e) { return s == null ? null : System.Web.HttpUtility.UrlDecode(s, e); }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        /// <summary>
        /// The encoding argument is ignored, and the value is always sent as UTF-8.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        /// <summary>
        /// Binary data is sent as a Base64 text field in the URL-encoded body, and the file name
        /// and MIME type are ignored, unlike Unity, which switches the form to multipart/form-data.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents ?? new byte[0])); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { AddBinaryData(fieldName, contents); }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
        }
    }
}
