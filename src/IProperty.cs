/*
 * Property with a settable raw value, a computed Value and a proxy for the raw value. The modifier
 * variant keeps a list of registered modifiers that derive the final value from the raw one.
 */
using System.Collections.Generic;

namespace FrameworkNs
{
    /// <summary>
    /// 属性
    /// </summary>
    public interface IProperty<TValue>
    {
        TValue RawValue { get; set; }
        TValue Value { get; }
        IValueProxy<TValue> RawValueProxy { get; set; }
    }

    /// <summary>
    /// 属性
    /// </summary>
    public interface IProperty<TModifier, TValue> : IProperty<TValue>
        where TModifier : IPropertyModifier<TValue>
    {
        IReadOnlyList<TModifier> PropertyModifiers { get; }
        /// <summary>
        /// Computes a value from the given raw value using the modifiers plus the extra list passed
        /// in, without storing the result.
        /// </summary>
        TValue GetModifiedValue(TValue rawValue, IReadOnlyList<TModifier> exPropertyModifiers);
        void RegisterModifier(TModifier propertyModifier);
        void UnregisterModifier(TModifier propertyModifier);
    }
}
