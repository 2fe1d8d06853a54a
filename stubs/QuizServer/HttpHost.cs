// Stand-in quiz server: the HTTP side (HttpListener loop, form decoding, static images).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace QuizServer
{
    internal sealed class HttpHost : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly QuizService service;
        private readonly Thread thread;

        public HttpHost(int port, QuizService service)
        {
            this.service = service;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "QuizServer" };
            thread.Start();
        }

        private void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception e)
                {
                    Console.WriteLine("QuizServer: error on " + ctx.Request.Url.AbsolutePath + ": " + e.Message);
                    try { Send(ctx, 500, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("failed")); } catch (Exception) { }
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            string baseUrl = req.Url.Scheme + "://" + req.Url.Authority;
            var form = ReadForm(req);
            string reply = service.Handle(path, form, baseUrl);
            if (reply != null)
            {
                Send(ctx, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(reply));
                return;
            }
            byte[] file = service.StaticFile(path);
            if (file != null) Send(ctx, 200, path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg", file);
            else Send(ctx, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("Not Found"));
        }

        private static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        /// <summary>Query string and body fields (urlencoded or multipart), later ones winning.</summary>
        private static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            var form = new Dictionary<string, string>();
            AddUrlEncoded(form, req.Url.Query.TrimStart('?'));
            if (!req.HasEntityBody) return form;
            byte[] body;
            using (var ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = req.ContentType ?? string.Empty;
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
            {
                AddMultipart(form, body, type.Substring(b + 9).Split(';')[0].Trim('"', ' '));
            }
            else
            {
                AddUrlEncoded(form, Encoding.UTF8.GetString(body));
            }
            return form;
        }

        private static void AddUrlEncoded(Dictionary<string, string> form, string text)
        {
            foreach (string part in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string key = Decode(eq < 0 ? part : part.Substring(0, eq));
                form[key] = eq < 0 ? string.Empty : Decode(part.Substring(eq + 1));
            }
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static void AddMultipart(Dictionary<string, string> form, byte[] body, string boundary)
        {
            // Latin-1 keeps one char per byte, so the values can be turned back into UTF-8 bytes.
            string all = Encoding.Latin1.GetString(body);
            foreach (string part in all.Split("--" + boundary))
            {
                int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (head < 0) continue;
                string headers = part.Substring(0, head);
                int n = headers.IndexOf("name=\"", StringComparison.OrdinalIgnoreCase);
                if (n < 0) continue;
                n += 6;
                string name = headers.Substring(n, headers.IndexOf('"', n) - n);
                string value = part.Substring(head + 4);
                if (value.EndsWith("\r\n", StringComparison.Ordinal)) value = value.Substring(0, value.Length - 2);
                form[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
            }
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
            thread.Join(2000);
        }
    }
}
