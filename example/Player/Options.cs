// Player options that scene builders read (set by Program/Session before the first scene loads).
namespace Player
{
    public static class Options
    {
        /// <summary>--demo: the Login2 builder copies it into LoginV6.demo.</summary>
        public static bool Demo;
        /// <summary>--platform: the RuntimePlatform name in use.</summary>
        public static string Platform;
    }
}
