// Stand-in for the game engine's WWW and WWWForm: a real HTTP request (synchronous) sent to QCM_SERVER when that is set.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
        Texture2D tex;
        byte[] bytes = new byte[0];

        public string url { get; }
        public string text { get; } = "";
        public string error { get; }
        public override bool keepWaiting => false;

        public WWW(string url) : this(url, null) { }

        /// <summary>
        /// Unlike Unity, where construction starts a download that finishes over later frames, this
        /// stub blocks here until the response arrives or the 30-second timeout expires. That is
        /// why keepWaiting is always false.
        /// </summary>
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                var target = Rewrite(url);
                HttpResponseMessage resp = form == null
                    ? client.GetAsync(target).GetAwaiter().GetResult()
                    : client.PostAsync(target, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
                using (resp)
                {
                    bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    text = System.Text.Encoding.UTF8.GetString(bytes);
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : "Cannot connect to destination host (" + e.Message + ")";
            }
        }

        /// The scheme://host:port of the url is replaced by QCM_SERVER when that is set; path and query are kept.
        internal static string Rewrite(string url)
        {
            // Unity requests the url as given. Only this stub may redirect it to QCM_SERVER.
            var server = Environment.GetEnvironmentVariable("QCM_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            int s = url.IndexOf("://", StringComparison.Ordinal);
            if (s < 0) return url;
            int p = url.IndexOf('/', s + 3);
            return server.TrimEnd('/') + (p < 0 ? "/" : url.Substring(p));
        }

        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    var path = url.Split('?', '#')[0];
                    tex = Texture2D.Decode(bytes, System.IO.Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOf('/') + 1)));
                }
                return tex;
            }
        }
    }
}
