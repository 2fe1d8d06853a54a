// The typed commands: what a user does on the screen.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        /// <summary>
        /// Usage text that Execute prints for any command it does not know, including a line that
        /// is empty after trimming.
        /// </summary>
        public const string Help = "commands: show | click NAME | type NAME TEXT | set NAME VALUE | wait SECONDS | focus on|off | rotate ORIENTATION | scene | quit";

        /// <summary>Runs one command, printing through output. False for quit.</summary>
        public static bool Execute(string line, Action<string> output)
        {
            // The line splits at its first space after trimming: "click  Connexion " gives cmd
            // "click" and arg "Connexion". A line with no space becomes cmd with an empty arg.
            // Spaces inside arg, such as those in "type Champ hello world", are kept.
            line = line.Trim();
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (cmd)
            {
                case "show": output(Show.Screen().TrimEnd('\n')); break;
                case "click": Click(arg, output); break;
                case "type": Type(arg, output); break;
                case "set": Set(arg, output); break;
                // The invariant culture makes "0.5" read as half a second on any locale. A value
                // that is not a number throws out of Execute instead of printing help.
                case "wait": Host.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                // Only the exact argument "on" passes true; "off", "ON" or nothing at all switch
                // focus off.
                case "focus": Host.SetFocus(arg == "on"); break;
                // The enum name is matched case-insensitively, so "portrait" selects
                // ScreenOrientation.Portrait. A name that is not in the enum throws
                // ArgumentException.
                case "rotate": Screen.orientation = (ScreenOrientation)Enum.Parse(typeof(ScreenOrientation), arg, true); break;
                case "scene": output(SceneManager.GetActiveScene().name); break;
                // This is the only branch that returns false. Unknown commands print help and
                // still return true, so the caller keeps reading.
                case "quit": return false;
                default: output(Help); break;
            }
            return true;
        }

        /// <summary>
        /// Looks the name up through Show.Find and prints a message on a miss. Callers must still
        /// check for null themselves.
        /// </summary>
        static GameObject Need(string name, Action<string> output)
        {
            GameObject go = Show.Find(name);
            if (go == null) output("no active object named " + name);
            return go;
        }

        static void Click(string name, Action<string> output)
        {
            GameObject go = Need(name, output);
            if (go == null) return;
            Button b = go.GetComponent<Button>();
            Toggle t = go.GetComponent<Toggle>();
            // The Button is checked first, so an object that has both a Button and a Toggle is
            // clicked as a button.
            if (b != null)
            {
                if (b.interactable) b.onClick.Invoke();
                else output(name + " is not interactable");
            }
            else if (t != null)
            {
                // A toggle that is on in a group that does not allow switch-off stays on, as a
                // radio button would. In every other case isOn is inverted, which raises
                // onValueChanged.
                if (!t.interactable) output(name + " is not interactable");
                else if (!(t.isOn && t.group != null && !t.group.allowSwitchOff)) t.isOn = !t.isOn;
            }
            else output(name + " has nothing to click");
        }

        /// <summary>Splits "NAME REST" where NAME is "quoted", or the shortest words naming an object with a T.</summary>
        static T Target<T>(string arg, out string rest, Action<string> output) where T : Component
        {
            rest = "";
            // Quoted form: `"Champ id" 42` gives the name Champ id and rest "42". If there is no
            // closing quote, the whole remainder is the name and rest stays empty.
            if (arg.StartsWith("\""))
            {
                int end = arg.IndexOf('"', 1);
                string n = end < 0 ? arg.Substring(1) : arg.Substring(1, end - 1);
                rest = end < 0 ? "" : arg.Substring(end + 1).Trim();
                GameObject go = Need(n, output);
                return go == null ? null : Have<T>(go, n, output);
            }
            string[] words = arg.Split(' ');
            // Unquoted form: prefixes are tried from shortest to longest. For "Champ id 42" it
            // tries "Champ", then "Champ id", then all three words. The first prefix naming an
            // active object that has a T wins.
            for (int i = 1; i <= words.Length; i++)
            {
                GameObject go = Show.Find(string.Join(" ", words, 0, i));
                if (go != null && go.GetComponent<T>() != null)
                {
                    // When the whole argument matched (i equals the word count), rest is empty.
                    rest = string.Join(" ", words, i, words.Length - i);
                    return go.GetComponent<T>();
                }
            }
            // Only the unquoted form reaches this point; the quoted form has already reported
            // through Need or Have.
            output("no active " + typeof(T).Name + " named in: " + arg);
            return null;
        }

        static T Have<T>(GameObject go, string name, Action<string> output) where T : Component
        {
            T c = go.GetComponent<T>();
            if (c == null) output(name + " has no " + typeof(T).Name);
            return c;
        }

        static void Type(string arg, Action<string> output)
        {
            string text;
            InputField input = Target<InputField>(arg, out text, output);
            if (input == null) return;
            if (!input.interactable) { output("input is not interactable"); return; }
            // Assigning text alone does not raise onEndEdit. It is invoked explicitly so listeners
            // such as the edit screen's id field react as if the user had finished typing.
            input.text = text;
            input.onEndEdit.Invoke(input.text);
        }

        static void Set(string arg, Action<string> output)
        {
            string value;
            // Every GameObject has at least a Transform, so Component matches any named object.
            // The control is chosen below: Slider first, then Dropdown, then Toggle.
            Component c = Target<Component>(arg, out value, output);
            if (c == null) return;
            GameObject go = c.gameObject;
            Slider s = go.GetComponent<Slider>();
            Dropdown d = go.GetComponent<Dropdown>();
            Toggle t = go.GetComponent<Toggle>();
            if (s != null) s.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (d != null)
            {
                int i;
                // The value is first read as an option index, so "2" picks the third option.
                // Otherwise it is matched against the option texts, and FindIndex returns -1 when
                // none match.
                if (!int.TryParse(value, out i)) i = d.options.FindIndex(o => o.text == value);
                if (i < 0) output("no option " + value);
                else d.value = i;
            }
            else if (t != null) t.isOn = value == "on" || value == "true" || value == "1";
            else output(go.name + " has no Slider, Dropdown or Toggle");
        }
    }
}
