// Sets serialized fields (private [SerializeField] ones too) as the engine does from a scene file.
using System;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static class Wire
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static FieldInfo Field(Type t, string field)
        {
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Flags);
                if (f != null) return f;
            }
            throw new MissingFieldException(field);
        }

        public static void Set(object component, string field, object value)
        {
            FieldInfo f = Field(component.GetType(), field);
            if (value != null && !f.FieldType.IsInstanceOfType(value) && value is IConvertible)
                value = Convert.ChangeType(value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture);
            f.SetValue(component, value);
        }

        public static T Get<T>(object component, string field)
        {
            return (T)Field(component.GetType(), field).GetValue(component);
        }

        public static void Click(Button b, Action a)
        {
            b.onClick.AddListener(() => a());
        }
    }
}
