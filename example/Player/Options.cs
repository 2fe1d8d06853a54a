// Player options that scene builders read (set by Session.Start before the first scene loads; --platform goes to Application.platform).
namespace Player
{
    public static class Options
    {
        /// <summary>--demo: the Login2 builder copies it into LoginV6.demo.</summary>
        public static bool Demo;
    }
}
