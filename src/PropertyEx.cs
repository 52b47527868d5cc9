/*
 * Extension that returns a property's raw value passed through its own modifiers; a null property
 * yields default.
 */
namespace FrameworkNs
{
    public static class PropertyEx
    {
        public static TValue GetModifiedValue<TValue>(this IProperty<IPropertyModifier<TValue>, TValue> property)
        {
            if (property == null) return default;
            return property.GetModifiedValue(property.RawValue, null);
        }
    }
}
