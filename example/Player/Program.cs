// The player: starts a scene and runs the commands typed on stdin.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Defaults when no flag is given: scene Login2, no demo, and platform left null.
            string scene = "Login2", platform = null;
            bool demo = false;
            for (int i = 0; i < args.Length; i++)
            {
                // value is true only when another argument follows. A trailing "--scene" with no
                // name therefore fails its when guard and falls to the usage message with exit
                // code 2.
                bool value = i + 1 < args.Length;
                switch (args[i])
                {
                    case "--scene" when value: scene = args[++i]; break;
                    case "--demo": demo = true; break;
                    case "--platform" when value: platform = args[++i]; break;
                    default:
                        Console.Error.WriteLine("usage: Player [--scene NAME] [--demo] [--platform NAME]");
                        return 2;
                }
            }
            Session session = new Session();
            // The text returned by Start is printed as the player's first output. An
            // ArgumentException from Start is reported on stderr with exit code 2.
            try { Console.Write(session.Start(scene, demo, platform)); }
            catch (ArgumentException e) { Console.Error.WriteLine(e.Message); return 2; }

            // With redirected stdin, each command is echoed with "> " so the transcript shows what
            // produced each output.
            bool echo = Console.IsInputRedirected;
            string line;
            while (!session.Quit && (line = Console.ReadLine()) != null)
            {
                // Blank lines and lines starting with # (after leading spaces) are skipped without
                // echo or execution.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                if (echo) Console.WriteLine("> " + line);
                Console.Write(session.Run(line));
            }
            return 0;
        }
    }
}
