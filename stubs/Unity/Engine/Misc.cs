// Stand-in for the game engine's small services: Time, Application, Debug, Screen, GUIUtility, Animator, attributes, SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => 0.02f;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5
    }

    public static class Application
    {
        internal const RuntimePlatform DefaultPlatform = RuntimePlatform.WindowsPlayer;
        /// <summary>Settable by the host (player option --platform); WindowsPlayer by default.</summary>
        public static RuntimePlatform platform { get; set; } = DefaultPlatform;
        public static void OpenURL(string url) => Host.Log("OpenURL: " + url);
        public static void ExternalEval(string script) => Host.Log("ExternalEval: " + script);
        public static int loadedLevel => Engine.activeScene;
        public static void LoadLevel(int index) => Engine.RequestLoad(index);
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Log(message?.ToString() ?? "Null");
    }

    public static class Screen
    {
        static ScreenOrientation? chosen;

        /// <summary>Settable by the host (player command rotate); until then Portrait on Android and IPhonePlayer, LandscapeLeft elsewhere.</summary>
        public static ScreenOrientation orientation
        {
            get => chosen ?? (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft);
            set => chosen = value;
        }

        internal static void Reset() => chosen = null;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the current frame; asked outside a frame, at the start of the next Host.Step.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName(Engine.activeScene) };
    }
}

namespace UnityEngine.Networking
{
    // The scripts import this namespace but call none of its types.
    internal static class NetworkingNamespace { }
}
