/*
 * Holds a raw value, either in its own field or in an IValueProxy that takes precedence when set.
 * Value is derived by passing the raw value through the registered modifiers in registration
 * order, then through any extras the caller supplies. BufferdValue stores a snapshot of Value,
 * recomputed whenever the raw value, the proxy or the modifier list changes through this class.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs
{
    public class Property<TValue> : IProperty<IPropertyModifier<TValue>, TValue>
    {
        /// <summary>
        /// Null until the first modifier is registered; PropertyModifiers reports an empty array
        /// meanwhile.
        /// </summary>
        private List<IPropertyModifier<TValue>> propertyModifiers;
        private TValue rawValue;
        private IValueProxy<TValue> rawValueProxy;

        public IReadOnlyList<IPropertyModifier<TValue>> PropertyModifiers
            { get => (IReadOnlyList<IPropertyModifier<TValue>>)propertyModifiers ?? Array.Empty<IPropertyModifier<TValue>>(); }
        
        public TValue RawValue
        {
            get
            {
                if (rawValueProxy == null)
                {
                    return rawValue;
                }
                else
                {
                    return rawValueProxy.Value;
                }
            }
            set
            {
                if (rawValueProxy != null)
                {
                    rawValueProxy.Value= value;
                }
                else
                {
                    rawValue = value;
                }
                
                // Runs after the write so that the snapshot reflects the new raw value, including
                // a value written to the proxy.
                UpdateBufferedValue();
            }
        }
        
        public TValue Value
        {
            get
            {
                return GetModifiedValue(RawValue, null);
            }
        }

        /// <summary>
        /// Not refreshed when a modifier's own fields or the proxy's value change elsewhere; read
        /// Value for a freshly computed result.
        /// </summary>
        public TValue BufferdValue { get; private set; }

        /// <summary>
        /// Swapping the proxy refreshes the snapshot, because the raw value now comes from a
        /// different source.
        /// </summary>
        public IValueProxy<TValue> RawValueProxy
            { get => rawValueProxy; set { rawValueProxy = value; UpdateBufferedValue(); } }
        
        
        public TValue GetModifiedValue(TValue rawValue, IReadOnlyList<IPropertyModifier<TValue>> exPropertyModifiers)
        {
            if (propertyModifiers != null)
            {
                for (var i = 0; i < propertyModifiers.Count; i++)
                {
                    // With raw 10, Plus(5) registered before Multiply(2) gives 30; the reverse
                    // order gives 25.
                    rawValue = propertyModifiers[i].ApplyModify(rawValue);
                }
            }
            
            if (exPropertyModifiers != null)
            {
                for (var i = 0; i < exPropertyModifiers.Count; i++)
                {
                    rawValue = exPropertyModifiers[i].ApplyModify(rawValue);
                }
            }

            return rawValue;
        }
        
        public void RegisterModifier(IPropertyModifier<TValue> propertyModifier)
        {
            if (propertyModifier == null) return;
            if (propertyModifiers == null)
            {
                propertyModifiers = new List<IPropertyModifier<TValue>>(2);

                propertyModifiers.Add(propertyModifier);
                UpdateBufferedValue();
                
                return;
            }

            // List.Contains uses Equals, so the same modifier is never applied twice.
            if (propertyModifiers.Contains(propertyModifier)) return;

            propertyModifiers.Add(propertyModifier);
            UpdateBufferedValue();
        }

        public void UnregisterModifier(IPropertyModifier<TValue> propertyModifier)
        {
            if (propertyModifier == null) return;
            if (propertyModifiers == null) return;

            propertyModifiers.Remove(propertyModifier);
            // Recomputes even when nothing was removed.
            UpdateBufferedValue();
        }
        
        private void UpdateBufferedValue()
        {
            BufferdValue = Value;
        }
    }
}
