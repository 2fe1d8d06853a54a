// Stand-in for the quiz's web server (the PHP pages of the V6 and V5 apps): an HTTP server on
// 127.0.0.1 that answers the scripts' form POSTs by path, from the data files in data/ and from
// what it has recorded in memory (results, messages, mails, sessions, preferences, edits).
// Usage: dotnet run --project stubs/QuizServer -- --port 5080 [--data DIR]
using System;
using System.IO;
using System.Threading;

namespace QuizServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port)) i++;
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: QuizServer --port PORT [--data DIR]");
                    return 2;
                }
            }
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            using (Server.Start(port, data))
            {
                done.Wait();
            }
            return 0;
        }
    }

    public static class Server
    {
        /// <summary>Starts the server on http://127.0.0.1:port/; Dispose stops it.</summary>
        public static IDisposable Start(int port, string dataDir = null)
        {
            string dir = FindData(dataDir);
            var service = new QuizService(Data.Load(dir));
            var host = new HttpHost(port, service);
            Console.WriteLine("QuizServer: listening on http://127.0.0.1:" + port + "/ (data: " + dir + ")");
            return host;
        }

        private static string FindData(string dataDir)
        {
            if (dataDir != null)
            {
                if (!Directory.Exists(dataDir)) throw new DirectoryNotFoundException("data folder not found: " + dataDir);
                return Path.GetFullPath(dataDir);
            }
            string copied = Path.Combine(AppContext.BaseDirectory, "data");
            if (File.Exists(Path.Combine(copied, "questions.txt"))) return copied;
            for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "stubs", "QuizServer", "data");
                if (File.Exists(Path.Combine(p, "questions.txt"))) return p;
            }
            throw new DirectoryNotFoundException("QuizServer data folder not found (use --data DIR)");
        }
    }
}
