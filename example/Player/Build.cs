// Compact helpers the scene builders use to create what a scene file would hold.
// Inside a Scene_X class (whose Build() method hides this class) write Player.Build.Go(...).
using Candlelight.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static class Build
    {
        public static GameObject Go(string name, GameObject parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static Text Text(string name, GameObject parent, string text = "")
        {
            Text t = Go(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>A button with its label in a child "Text".</summary>
        public static Button Button(string name, GameObject parent, string label, UnityAction onClick = null)
        {
            GameObject go = Go(name, parent);
            go.AddComponent<Image>();
            Button b = go.AddComponent<Button>();
            if (label != null) Text("Text", go, label);
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        /// <summary>A toggle with its label in a child "Label".</summary>
        public static Toggle Toggle(string name, GameObject parent, string label = null, bool isOn = false, ToggleGroup group = null, UnityAction<bool> onChange = null)
        {
            GameObject go = Go(name, parent);
            Toggle t = go.AddComponent<Toggle>();
            t.isOn = isOn;
            if (group != null) t.group = group;
            if (label != null) Text("Label", go, label);
            if (onChange != null) t.onValueChanged.AddListener(onChange);
            return t;
        }

        /// <summary>An input field with its child "Text" as textComponent.</summary>
        public static InputField Input(string name, GameObject parent, string text = "")
        {
            GameObject go = Go(name, parent);
            go.AddComponent<Image>();
            InputField input = go.AddComponent<InputField>();
            input.textComponent = Text("Text", go);
            input.text = text;
            return input;
        }

        public static Image Image(string name, GameObject parent, Sprite sprite = null)
        {
            Image i = Go(name, parent).AddComponent<Image>();
            i.sprite = sprite;
            return i;
        }

        public static RawImage RawImage(string name, GameObject parent, Texture texture = null)
        {
            RawImage r = Go(name, parent).AddComponent<RawImage>();
            r.texture = texture;
            return r;
        }

        public static Slider Slider(string name, GameObject parent, float min, float max, float value = float.NaN)
        {
            Slider s = Go(name, parent).AddComponent<Slider>();
            s.minValue = min;
            s.maxValue = max;
            s.value = float.IsNaN(value) ? min : value;
            return s;
        }

        /// <summary>A blank sprite asset of the given size (its texture as an imported asset would be).</summary>
        public static Sprite Sprite(string name, int width, int height)
        {
            Texture2D tex = (Texture2D)System.Activator.CreateInstance(typeof(Texture2D),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                null, new object[] { width, height }, null);
            tex.name = name;
            Sprite sprite = UnityEngine.Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>Gives the HyperTexts under the roots the scene's shared style sheet; fixed texts (tag textFixe) keep their own size.</summary>
        public static void Styles(HyperTextStyles sheet, params GameObject[] roots)
        {
            foreach (GameObject root in roots)
            {
                foreach (HyperText h in root.GetComponentsInChildren<HyperText>(true))
                {
                    if (h.tag != "textFixe") h.Styles = sheet;
                }
            }
        }

        /// <summary>Marks go as an asset outside the scene (a prefab).</summary>
        public static GameObject Prefab(GameObject go)
        {
            return Host.Prefab(go);
        }
    }
}
