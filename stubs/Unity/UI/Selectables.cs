// Stand-in for UnityEngine.UI controls: Selectable, Button, Toggle, ToggleGroup, InputField, Slider,
// Scrollbar, Dropdown, with the value rules and events of the engine (no input handling of their own).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [SerializeField] private UnityEvent m_OnClick = new UnityEvent();
        public UnityEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        internal bool IsLive { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        // Joining a group while on turns the group's other toggles off.
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                if (value == null) return;
                value.Register(this);
                if (isOn && IsLive) value.NotifyToggleOn(this);
            }
        }

        void OnEnable()
        {
            if (m_Group != null) m_Group.Register(this);
        }

        // Same value: nothing. In a live group, turning on turns the others off (their events fire);
        // the last toggle on stays on unless allowSwitchOff.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && m_Group.IsLive && IsLive)
                {
                    if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                    {
                        m_IsOn = true;
                        m_Group.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    // Its members are the live (active and enabled) toggles whose group is this one.
    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        internal bool IsLive { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        internal void Register(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        private List<Toggle> Members()
        {
            m_Toggles.RemoveAll(t => t == null || t.group != this);
            return m_Toggles.FindAll(t => t.IsLive);
        }

        internal bool AnyTogglesOn()
        {
            return Members().Exists(t => t.isOn);
        }

        /// <summary>
        /// Unity throws ArgumentException when the toggle is not registered in this group. This
        /// stub has no such check and accepts any toggle.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in Members())
                if (t != toggle) t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Text m_TextComponent;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        // Its text child shows the text.
        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; if (value != null) value.text = m_Text; }
        }

        // A change fires onValueChanged (onEndEdit fires when the user ends an edit).
        public string text
        {
            get { return m_Text; }
            set
            {
                // Unlike Unity, no character limit, content type or line type filters the new
                // text. Any string is stored as given, and null becomes empty.
                string v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                if (m_TextComponent != null) m_TextComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }

        // Clamped to minValue..maxValue; a change fires onValueChanged.
        private void Set(float input)
        {
            // Unity's Slider can also round the clamped value to whole numbers. This stub has no
            // wholeNumbers option and keeps the clamped float as it is.
            float v = Math.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Size = 0.2f;

        public float size { get { return m_Size; } set { m_Size = Math.Clamp(value, 0f, 1f); } }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }

        // Setting it shows the current option in it.
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }

        // Same value or no options: nothing; else clamped to the options, shown, and onValueChanged fires.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Math.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        void Start()
        {
            RefreshShownValue();
        }

        private void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            bool ok = m_Options.Count > 0 && m_Value >= 0 && m_Value < m_Options.Count;
            // Take a value out of range for a non-empty list, such as 3 after options shrink to 2.
            // This stub shows an empty caption, whereas Unity clamps the index and shows the last
            // option.
            m_CaptionText.text = ok ? m_Options[m_Value].text : "";
        }
    }
}
