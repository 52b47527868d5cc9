/*
 * Fills an object's public instance fields from an INI section by matching field names to keys
 * without regard to case; FromIni first creates the object, allowing a non-public parameterless
 * constructor.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace FrameworkNs.SerializtionNs.IniNs
{
    public static class IniUtil
    {
        /// <summary>
        /// 创建T并用节中的键填充其公共字段
        /// </summary>
        public static T FromIni<T>(IniSection section) where T : class
        {
            var obj = (T)Activator.CreateInstance(typeof(T), true);
            FromIniOverride(section, obj);
            return obj;
        }

        /// <summary>
        /// 用节中的键填充已有对象的公共字段
        /// </summary>
        public static void FromIniOverride(IniSection section, object obj)
        {
            foreach (var field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // A field with no matching key keeps its current value.
                if (!section.TryGetValue(field.Name, out var text)) continue;
                // Enums parse by member name ignoring case; other types go through
                // Convert.ChangeType with the invariant culture, so "0.5" reads the same on every
                // machine, and text that cannot convert throws.
                var value = field.FieldType.IsEnum
                    ? Enum.Parse(field.FieldType, text, true)
                    : Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture);
                field.SetValue(obj, value);
            }
        }
    }
}
