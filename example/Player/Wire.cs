// Sets serialized fields (private [SerializeField] ones too) as the engine does from a scene file.
using System;
using System.Reflection;

namespace Player
{
    public static class Wire
    {
        /// <summary>
        /// DeclaredOnly together with the base-type loop in Field finds private fields declared in
        /// base classes, which GetField on the derived type does not return.
        /// </summary>
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static FieldInfo Field(Type type, string field)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Flags);
                if (f != null) return f;
            }
            // If no class up the chain declares the name, MissingFieldException is thrown.
            throw new MissingFieldException(type.Name, field);
        }

        public static void Set(object component, string field, object value)
        {
            FieldInfo f = Field(component.GetType(), field);
            // Converts only values that are not already assignable and are IConvertible, e.g. an
            // int 3 for a float field becomes 3f. Null is stored as it is.
            if (value != null && !f.FieldType.IsInstanceOfType(value) && value is IConvertible)
                value = Convert.ChangeType(value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture);
            f.SetValue(component, value);
        }
    }
}
