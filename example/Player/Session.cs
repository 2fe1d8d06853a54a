// In-process player: registers the scenes, starts one and runs typed commands (used by Program and tests).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public class Session
    {
        /// <summary>Build order: V6 scenes, then the others (any further scene after them, by name).</summary>
        public static readonly string[] Order = { "Login2", "quizz", "question_2", "resultats", "stat", "deconnected", "Login", "question_getOne", "session" };

        readonly StringBuilder output = new StringBuilder();

        public static Dictionary<string, Action> Scenes()
        {
            var found = typeof(Session).Assembly.GetTypes()
                .Where(t => t.Namespace == "Player.Scenes" && t.Name.StartsWith("Scene_") && t.IsAbstract && t.IsSealed)
                .Select(t => new { Name = t.Name.Substring(6), Build = t.GetMethod("Build", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null) })
                .Where(s => s.Build != null)
                .OrderBy(s => Array.IndexOf(Order, s.Name) < 0 ? Order.Length : Array.IndexOf(Order, s.Name))
                .ThenBy(s => s.Name, StringComparer.Ordinal);
            var scenes = new Dictionary<string, Action>();
            foreach (var s in found)
            {
                MethodInfo m = s.Build;
                scenes[s.Name] = () =>
                {
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                };
            }
            return scenes;
        }

        /// <summary>A desktop player: the scripts only single out WebGLPlayer, IPhonePlayer and Android.</summary>
        public const RuntimePlatform DefaultPlatform = RuntimePlatform.WindowsPlayer;

        /// <summary>An app start: fresh engine state, PlayerPrefs read again from their file, the scenes registered,
        /// scene loaded and one second run. Returns what was printed.</summary>
        public string Start(string scene, bool demo = false, string platform = null)
        {
            Host.Reset();
            PreviewLabs.PlayerPrefs.Reload();
            Options.Demo = demo;
            RuntimePlatform p = platform == null ? DefaultPlatform : (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
            Application.platform = p;
            Dictionary<string, Action> scenes = Scenes();
            if (!scenes.ContainsKey(scene))
                throw new ArgumentException("unknown scene " + scene + " (scenes: " + string.Join(", ", scenes.Keys) + ")");
            foreach (var s in scenes) Host.RegisterScene(s.Key, s.Value);
            return Capture(() =>
            {
                SceneManager.LoadScene(scene);
                Host.RunSeconds(1);
                return true;
            });
        }

        /// <summary>Runs one command, then one second of frames (not after quit). Returns what was printed, logs included.</summary>
        public string Run(string command)
        {
            return Capture(() =>
            {
                bool go = true;
                try { go = Commands.Execute(command, Print); }
                catch (Exception e) { Print(e.GetType().Name + ": " + e.Message); }
                if (go) Host.RunSeconds(1);
                Quit = !go;
                return go;
            });
        }

        /// <summary>True once quit was run.</summary>
        public bool Quit { get; private set; }

        void Print(string line)
        {
            lock (output) output.Append(line).Append('\n');
        }

        string Capture(Func<bool> body)
        {
            lock (output) output.Clear();
            Host.Log = Print;
            body();
            lock (output) return output.ToString();
        }
    }
}
