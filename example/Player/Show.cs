// `show`: what a user sees of the active objects, depth first, and object look-up by name.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Candlelight.UI;

namespace Player
{
    public static class Show
    {
        /// <summary>
        /// Formats with at most three decimals and invariant culture, so 1 prints "1", 0.5 prints
        /// "0.5" and 1/3 prints "0.333" whatever the system locale.
        /// </summary>
        static string F(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }

        /// <summary>
        /// Null becomes an empty string, carriage returns are dropped and newlines are escaped as a
        /// literal \n, so each object stays on one output line. For example, "a\r\nb" gives "a\nb"
        /// in quotes.
        /// </summary>
        static string Q(string s)
        {
            s = (s ?? "").Replace("\r", "").Replace("\n", "\\n");
            return "\"" + s + "\"";
        }

        /// <summary>
        /// All four channels are checked, alpha included, with a 0.999 tolerance. Only opaque white
        /// counts as the default tint that is not printed.
        /// </summary>
        static bool White(Color c) { return c.r > 0.999f && c.g > 0.999f && c.b > 0.999f && c.a > 0.999f; }

        static string Col(Color c) { return "color(" + F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a) + ")"; }

        /// <summary>
        /// Yields direct children only, in transform order, whether active or not. Callers filter
        /// on activeSelf themselves.
        /// </summary>
        static IEnumerable<GameObject> Children(GameObject go)
        {
            foreach (Transform t in go.transform) yield return t.gameObject;
        }

        /// <summary>
        /// Priority is TEXDraw, then HyperText, then Text, and the first enabled one wins. A
        /// disabled TEXDraw lets the HyperText text through; TEX text is prefixed "tex ".
        /// </summary>
        static string TextOf(GameObject go)
        {
            TEXDraw td = go.GetComponent<TEXDraw>();
            if (td != null && td.enabled) return "tex " + Q(td.text);
            HyperText ht = go.GetComponent<HyperText>();
            if (ht != null && ht.enabled) return Q(ht.text);
            Text t = go.GetComponent<Text>();
            if (t != null && t.enabled) return Q(t.text);
            return null;
        }

        /// <summary>A label child: only a text, no children.</summary>
        static GameObject Label(GameObject go)
        {
            // Takes the first active leaf child whose text is its only part. A child with both a
            // Text and a sprite Image has two parts and is not a label. Parts is called with
            // labels false, so labels are not looked for inside labels.
            foreach (GameObject c in Children(go))
            {
                if (!c.activeSelf || c.transform.childCount > 0) continue;
                if (TextOf(c) != null && Parts(c, false).Count == 1) return c;
            }
            return null;
        }

        /// <summary>
        /// Part order is text, input, toggle, button, slider, dropdown, image, raw image, then a
        /// borrowed label at the front and the scale at the end. An empty list means the object
        /// shows nothing by itself.
        /// </summary>
        static List<string> Parts(GameObject go, bool labels)
        {
            List<string> p = new List<string>();
            string text = TextOf(go);
            if (text != null) p.Add(text);

            InputField input = go.GetComponent<InputField>();
            if (input != null) p.Add("input " + Q(input.text) + (input.interactable ? "" : " locked"));
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) p.Add((toggle.isOn ? "[x]" : "[ ]") + (toggle.interactable ? "" : " locked"));
            Button button = go.GetComponent<Button>();
            if (button != null) p.Add(button.interactable ? "[button]" : "[button off]");
            Slider slider = go.GetComponent<Slider>();
            if (slider != null) p.Add("slider " + F(slider.value) + " (" + F(slider.minValue) + ".." + F(slider.maxValue) + ")");
            Dropdown dropdown = go.GetComponent<Dropdown>();
            if (dropdown != null) p.Add("dropdown " + (dropdown.captionText != null ? Q(dropdown.captionText.text) : "") + " #" + dropdown.value);

            Image image = go.GetComponent<Image>();
            // An image counts only if it has a sprite or a non-white tint, and is enabled or has a
            // sprite. A disabled plain tinted image is skipped, while a disabled sprite still
            // prints with " off".
            if (image != null && (image.sprite != null || !White(image.color)) && (image.enabled || image.sprite != null))
                p.Add("img" + (image.sprite != null ? " " + image.sprite.name : "") + (White(image.color) ? "" : " " + Col(image.color)) + (image.enabled ? "" : " off"));
            RawImage raw = go.GetComponent<RawImage>();
            if (raw != null && raw.texture != null)
                p.Add("raw " + raw.texture.name + " " + raw.texture.width + "x" + raw.texture.height + (White(raw.color) ? "" : " " + Col(raw.color)) + (raw.enabled ? "" : " off"));

            // A button or toggle without text of its own borrows its label child's text as the
            // first part. Walk then hides that child through Hidden, so the text is printed once.
            if (labels && (button != null || toggle != null) && text == null)
            {
                GameObject l = Label(go);
                if (l != null) p.Insert(0, TextOf(l));
            }
            if (p.Count > 0)
            {
                Vector3 s = go.transform.localScale;
                // Scale is added only to objects that already show something, and only x and y are
                // compared: equal values give "scale 2", different ones give "scale 2x3".
                if (s.x != 1 || s.y != 1) p.Add("scale " + F(s.x) + (s.x == s.y ? "" : "x" + F(s.y)));
            }
            return p;
        }

        /// <summary>
        /// Each active root that shows something, itself or through a descendant, is walked from
        /// depth 0 with an empty path.
        /// </summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Host.Roots)
                if (root.activeSelf && Shows(root)) Walk(sb, root, 0, "");
            return sb.ToString();
        }

        // The label merged into its button/toggle line, and the texts an input or dropdown already shows.
        static bool Hidden(GameObject c, GameObject label, InputField input, Dropdown dropdown)
        {
            return !c.activeSelf || c == label || (input != null && input.textComponent != null && c == input.textComponent.gameObject)
                || (dropdown != null && dropdown.captionText != null && c == dropdown.captionText.gameObject);
        }

        /// <summary>
        /// Recursive: true if this object or any active descendant has parts. It does not apply
        /// Hidden, so Walk filters label and caption children separately.
        /// </summary>
        static bool Shows(GameObject go)
        {
            if (Parts(go, true).Count > 0) return true;
            foreach (GameObject c in Children(go))
                if (c.activeSelf && Shows(c)) return true;
            return false;
        }

        // A shown object prints its line; an object showing nothing is folded into its only shown child's
        // path, or printed as "path/" above two or more.
        static void Walk(StringBuilder sb, GameObject go, int depth, string path)
        {
            path += go.name;
            List<string> parts = Parts(go, true);
            InputField input = go.GetComponent<InputField>();
            Dropdown dropdown = go.GetComponent<Dropdown>();
            GameObject label = null;
            List<GameObject> shown = new List<GameObject>();
            // Uses the same condition as Parts for borrowing a label, so the child merged into
            // this line is the one excluded below.
            if (parts.Count > 0 && (go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null) && TextOf(go) == null) label = Label(go);
            foreach (GameObject c in Children(go))
                if (!Hidden(c, label, input, dropdown) && Shows(c)) shown.Add(c);
            if (parts.Count > 0)
            {
                // Two spaces of indent per depth, and parts joined by two spaces, e.g.
                // "Canvas/Contenu/Titre  \"Statistiques\"".
                sb.Append(' ', depth * 2).Append(path).Append("  ").Append(string.Join("  ", parts)).Append('\n');
                depth++;
                // After a printed line the path restarts, so children show only their own names
                // below it.
                path = "";
            }
            else if (shown.Count > 1)
            {
                // An object that shows nothing but has two or more shown children prints as a
                // heading ending in "/".
                sb.Append(' ', depth * 2).Append(path).Append("/\n");
                depth++;
                path = "";
            }
            else path += "/";
            foreach (GameObject c in shown) Walk(sb, c, depth, path);
        }

        /// <summary>First active object named name (depth first); "A/B" names B under a parent A.</summary>
        /// <summary>The active object of that name or path; NAME#N is the N-th match, depth first.</summary>
        public static GameObject Find(string name)
        {
            // A "#N" suffix is taken only after the first character and only if it is numeric:
            // "OK#2" is the second "OK", while "#2" or "A#x" stay literal names. The else branch
            // resets n because a failed TryParse sets it to 0.
            int n = 1;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            else n = 1;
            // Segments are matched from the last one upward against the parent chain.
            string[] seg = name.Split('/');
            foreach (GameObject root in Host.Roots)
            {
                if (!root.activeSelf) continue;
                GameObject found = Find(root, seg, ref n);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject Find(GameObject go, string[] seg, ref int n)
        {
            // n is shared by reference across the whole search, including later roots, so matches
            // are counted in depth-first pre-order. An inactive child is skipped together with its
            // subtree.
            if (Matches(go, seg) && --n == 0) return go;
            foreach (GameObject c in Children(go))
            {
                if (!c.activeSelf) continue;
                GameObject found = Find(c, seg, ref n);
                if (found != null) return found;
            }
            return null;
        }

        static bool Matches(GameObject go, string[] seg)
        {
            Transform t = go.transform;
            for (int i = seg.Length - 1; i >= 0; i--)
            {
                // Only as many ancestors as there are segments are compared, so "A/B" matches any
                // B whose parent is A, whatever lies above A.
                if (t == null || t.gameObject.name != seg[i]) return false;
                t = t.parent;
            }
            return true;
        }
    }
}
