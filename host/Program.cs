using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityStandIn;

namespace Host
{
    /// <summary>
    /// The start: does Unity's part for the game. It registers the builders of the two scenes, loads the preloader
    /// scene and then reads the player's commands from standard input, one a line, printing each as it runs it:
    /// <c>tap NAME</c>, <c>hold NAME SECONDS</c>, <c>drag NAME DX DY</c>, <c>key KEYCODE</c>, <c>type TEXT</c>,
    /// <c>wait SECONDS</c>, <c>pause SECONDS</c>, <c>screen</c>, <c>quit</c>. Time passes only in <c>wait</c> (frames
    /// in real time), in <c>pause</c> (no frames) and in the few frames a tap, hold, drag or key needs; between two
    /// commands the game stands still. At the end of input the game quits, and the program also ends once the game
    /// itself calls Application.Quit.
    /// </summary>
    public static class Program
    {
        #region Fields

        /// <summary>Frames run after a tap: down in one, up in the next, then one more for what the release started.</summary>
        private const int TapFrames = 3;

        /// <summary>Frames run after a key press: down in one, up in the next.</summary>
        private const int KeyFrames = 2;

        /// <summary>The command-line argument that names the platform (Android when not given).</summary>
        private const string PlatformArgument = "platform=";

        #endregion

        #region Entry point

        public static int Main(string[] args)
        {
            // platform=NAME runs the game as on that platform (a RuntimePlatform name, e.g. WebGLPlayer).
            string platform = Array.Find(args, a => a.StartsWith(PlatformArgument, StringComparison.Ordinal));
            if (platform != null)
            {
                Engine.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform.Substring(PlatformArgument.Length));
            }
            Levels.Register();
            Engine.LoadLevel(Levels.FirstLevel(args));

            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (!RunCommand(line))
                {
                    break;
                }
            }

            if (Engine.QuitRequested)
            {
                Console.WriteLine("# The game asked to quit.");
            }
            Engine.Quit();
            return 0;
        }

        #endregion

        #region Commands

        /// <summary>Runs one command line; false when the program should end.</summary>
        private static bool RunCommand(string line)
        {
            string command = line;
            string rest = string.Empty;
            int space = line.IndexOf(' ');
            if (space > 0)
            {
                command = line.Substring(0, space);
                rest = line.Substring(space + 1).Trim();
            }

            switch (command.ToLowerInvariant())
            {
                case "tap":
                    Tap(rest);
                    return true;
                case "hold":
                    Hold(rest);
                    return true;
                case "drag":
                    Drag(rest);
                    return true;
                case "key":
                    Key(rest);
                    return true;
                case "type":
                    TypeText(rest);
                    return true;
                case "wait":
                    Wait(rest);
                    return true;
                case "pause":
                    Pause(rest);
                    return true;
                case "screen":
                    Screen();
                    return true;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("# Unknown command: " + command + " (tap NAME, hold NAME SECONDS, drag NAME DX DY, key KEYCODE, type TEXT, wait SECONDS, pause SECONDS, screen, quit)");
                    return true;
            }
        }

        private static void Tap(string name)
        {
            GameObject target = FindTarget(name);
            if (target == null)
            {
                return;
            }
            Engine.Tap(target);
            RunFrames(TapFrames);
        }

        private static void Hold(string arguments)
        {
            int space = arguments.LastIndexOf(' ');
            float seconds;
            if (space <= 0 || !float.TryParse(arguments.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                Console.WriteLine("# Usage: hold NAME SECONDS");
                return;
            }
            string name = arguments.Substring(0, space).Trim();
            GameObject target = FindTarget(name);
            if (target == null)
            {
                return;
            }
            Engine.Hold(target, seconds);
            Engine.Run(seconds, true);
            RunFrames(TapFrames);
        }

        /// <summary>A finger down on the object, moved by DX, DY screen pixels over a few frames, then up.</summary>
        private static void Drag(string arguments)
        {
            string[] words = arguments.Split(' ');
            float dx = 0f, dy = 0f;
            if (words.Length < 3
                || !float.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                || !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
            {
                Console.WriteLine("# Usage: drag NAME DX DY");
                return;
            }
            string name = string.Join(" ", words, 0, words.Length - 2).Trim();
            GameObject target = FindTarget(name);
            if (target == null)
            {
                return;
            }
            Engine.Drag(target, dx, dy);
            RunFrames(Engine.DragFrames + TapFrames);
        }

        /// <summary>The active object of that name (or holding a component of that type); where there is none, says so.</summary>
        private static GameObject FindTarget(string name)
        {
            GameObject target = Engine.FindActive(name);
            if (target == null)
            {
                Console.WriteLine("# Nothing active is named " + name + ".");
            }
            return target;
        }

        private static void Key(string keyName)
        {
            KeyCode key;
            if (!Enum.TryParse(keyName, true, out key))
            {
                Console.WriteLine("# No key is named " + keyName + ".");
                return;
            }
            Engine.PressKey(key);
            RunFrames(KeyFrames);
        }

        private static void TypeText(string text)
        {
            if (!Engine.TypeText(text))
            {
                Console.WriteLine("# No on-screen keyboard is open.");
                return;
            }
            RunFrames(KeyFrames);
        }

        private static void Wait(string secondsText)
        {
            float seconds;
            if (TrySeconds(secondsText, "wait", out seconds))
            {
                Engine.Run(seconds, true);
            }
        }

        /// <summary>The phone leaves the app and comes back: paused, that much real time with no frames, resumed.</summary>
        private static void Pause(string secondsText)
        {
            float seconds;
            if (TrySeconds(secondsText, "pause", out seconds))
            {
                Engine.Pause(true);
                Thread.Sleep(TimeSpan.FromSeconds(seconds));
                Engine.Pause(false);
            }
        }

        /// <summary>The seconds a command names; where it names none, its usage is printed and the answer is false.</summary>
        private static bool TrySeconds(string secondsText, string command, out float seconds)
        {
            if (float.TryParse(secondsText, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0)
            {
                return true;
            }
            Console.WriteLine("# Usage: " + command + " SECONDS");
            return false;
        }

        private static void Screen()
        {
            foreach (KeyValuePair<string, string> text in Engine.ScreenTexts())
            {
                Console.WriteLine(text.Key + ": " + text.Value.Replace("\n", "\\n"));
            }
        }

        /// <summary>Runs that many frames at the engine's frame rate, in real time.</summary>
        private static void RunFrames(int frames)
        {
            Engine.Run(frames * Engine.DefaultFrameSeconds, true);
        }

        #endregion
    }
}
