/*
 * Computes a value of any type from a raw value held outside the object. The raw value is reached
 * through getter and setter delegates or, when one is set, through an IValueProxy that takes
 * precedence for both reads and writes. Reading Value fetches the raw value and passes it through
 * the registered modifiers in registration order, then through any extra modifiers the caller
 * supplies. Nothing is cached, so every read re-runs the chain.
 */
using System.Collections.Generic;
using System;

namespace FrameworkNs
{
public class CommonPropertyModifier<TValue> : IPropertyModifier<TValue>
{
    /// <summary>
    /// May be null; ApplyModify then returns its input unchanged.
    /// </summary>
    private Func<TValue, TValue> applyModify;

    public CommonPropertyModifier(Func<TValue, TValue> applyModify)
    {
        this.applyModify = applyModify;
    }
    
    public TValue ApplyModify(TValue value)
    {
        if (applyModify == null) return value;
        return applyModify.Invoke(value);
    }
}

public class CommonProperty<TValue> : IProperty<IPropertyModifier<TValue>, TValue>
{
    /// <summary>
    /// Stays null until the first registration; PropertyModifiers reports an empty array meanwhile.
    /// </summary>
    private List<IPropertyModifier<TValue>> propertyModifiers;
    
    private Func<TValue> getValue;
    private Action<TValue> setValue;
    private IValueProxy<TValue> rawValueProxy;


    public IReadOnlyList<IPropertyModifier<TValue>> PropertyModifiers
        { get => (IReadOnlyList<IPropertyModifier<TValue>>)propertyModifiers ?? Array.Empty<IPropertyModifier<TValue>>(); }
    
    public TValue RawValue
    {
        get
        {
            if (rawValueProxy == null)
            {
                // With neither a proxy nor a getter, reads yield default(TValue); with no setter,
                // writes are dropped.
                return getValue == null ? default : getValue.Invoke();
            }
            
            return rawValueProxy.Value;
        }
        set
        {
            if (rawValueProxy != null)
            {
                rawValueProxy.Value = value;
            }
            else
            {
                setValue?.Invoke(value);
            }
        }
    }

    public CommonProperty(Func<TValue> getValue, Action<TValue> setValue)
    {
        this.getValue = getValue;
        this.setValue = setValue;
    }
    
    public TValue Value
    {
        get
        {
            return GetModifiedValue(RawValue, null);
        }
    }

    public IValueProxy<TValue> RawValueProxy
    {
        get => rawValueProxy;
        set => rawValueProxy = value;
    }
    
    public TValue GetModifiedValue(TValue rawValue, IReadOnlyList<IPropertyModifier<TValue>> exPropertyModifiers)
    {
        if (propertyModifiers != null)
        {
            // Order matters: with raw 10, registering Plus(5) then Multiply(2) yields (10+5)*2 =
            // 30, while the reverse order yields 10*2+5 = 25.
            for (var i = 0; i < propertyModifiers.Count; i++)
            {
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
            
            return;
        }

        // List.Contains uses Equals, so the same modifier is applied at most once.
        if (propertyModifiers.Contains(propertyModifier)) return;

        propertyModifiers.Add(propertyModifier);
    }

    public void UnregisterModifier(IPropertyModifier<TValue> propertyModifier)
    {
        if (propertyModifier == null) return;
        if (propertyModifiers == null) return;

        // Removing a modifier that was never registered does nothing.
        propertyModifiers.Remove(propertyModifier);
    }
}
}
