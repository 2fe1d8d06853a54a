// Test harness: the stand-in server in-process on a free port, a fresh PlayerPrefs file and a player session.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

namespace Qcm.Tests
{
    public sealed class TestServer : IDisposable
    {
        public int Port { get; }
        public string Url { get; }
        public string PrefsFile { get; }
        readonly IDisposable server;

        public TestServer()
        {
            Port = FreePort();
            Url = "http://127.0.0.1:" + Port;
            PrefsFile = Path.Combine(Path.GetTempPath(), "qcm-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
            Environment.SetEnvironmentVariable("QCM_SERVER", Url);
            Environment.SetEnvironmentVariable("QCM_PLAYERPREFS", PrefsFile);
            server = QuizServer.Server.Start(Port, DataDir());
            Host.Reset();
            gameQCM.indexQ = 0;
        }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>stubs/QuizServer/data, found from the test binaries upwards.</summary>
        public static string DataDir()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "stubs", "QuizServer", "data");
                if (Directory.Exists(p)) return p;
            }
            throw new DirectoryNotFoundException("stubs/QuizServer/data");
        }

        /// <summary>A player started on scene (a fresh app start: engine state reset, same PlayerPrefs file).</summary>
        public Player.Session Start(string scene, bool demo = false, string platform = null)
        {
            Player.Session p = new Player.Session();
            Assert.DoesNotContain("Exception", p.Start(scene, demo, platform));
            return p;
        }

        public void Dispose()
        {
            Host.Reset();
            server.Dispose();
            Environment.SetEnvironmentVariable("QCM_SERVER", null);
            try { File.Delete(PrefsFile); } catch (IOException) { }
        }
    }

    /// <summary>Base class: a fresh server and PlayerPrefs file per test.</summary>
    public abstract class PlayerTest : IDisposable
    {
        protected readonly TestServer Server = new TestServer();

        protected Player.Session Start(string scene, bool demo = false, string platform = null)
        {
            return Server.Start(scene, demo, platform);
        }

        // What the in-process server printed (its record of results, messages and sessions) while a ran.
        protected static string ServerLog(Action a)
        {
            TextWriter old = Console.Out;
            StringWriter w = new StringWriter();
            Console.SetOut(w);
            try { a(); }
            finally { Console.SetOut(old); }
            return w.ToString();
        }

        // Runs the commands; fails on any logged script exception; returns what they printed.
        protected static string Do(Player.Session p, params string[] commands)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string c in commands)
            {
                string o = p.Run(c);
                Assert.DoesNotContain("Exception", o);
                sb.Append(o);
            }
            return sb.ToString();
        }

        public void Dispose() { Server.Dispose(); }
    }
}
