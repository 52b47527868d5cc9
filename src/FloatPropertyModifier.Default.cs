/*
 * Supplies ready-made float modifiers for the property modifier chain, each mapping an input float
 * to an output. They cover arithmetic with a fixed operand, rounding, clamping, and adding the
 * current value of a nested property.
 */
using System;
using UnityEngine;

namespace FrameworkNs
{
[Serializable]
public class MathFloatPropertyModifier : FloatPropertyModifier
{
    public enum MathType
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        Mod,
        Min,
        Max
    }

    public MathType Type;
    /// <summary>
    /// Makes Value the left operand of Subtract, Divide and Mod; Add, Multiply, Min and Max ignore
    /// this flag.
    /// </summary>
    public bool IsFirst;
    public float Value;

    public override float ApplyModify(float value)
    {
        switch (Type)
        {
            case MathType.Add:
                return Value + value;
            case MathType.Subtract:
                // With Value 10 and input 4, IsFirst gives 10 - 4 = 6; otherwise the result is 4 -
                // 10 = -6.
                return IsFirst ? Value - value : value - Value;
            case MathType.Multiply:
                return Value * value;
            case MathType.Divide:
                // Float division by zero does not throw; it yields infinity or NaN under IEEE
                // rules.
                return IsFirst ? Value / value : value / Value;
            case MathType.Mod:
                return IsFirst ? Value % value : value % Value;
            case MathType.Min:
                return Mathf.Min(Value, value);
            case MathType.Max:
                return Mathf.Max(Value, value);
            default:
                // Any value outside the enum leaves the input unchanged.
                return value;
        }
    }
}

public class PlusFloatPropertyModifier : FloatPropertyModifier
{
    public float Value;
    
    public PlusFloatPropertyModifier(){}
    
    public PlusFloatPropertyModifier(float value)
    {
        this.Value = value;
    }
    
    public override float ApplyModify(float value)
    {
        return Value + value;
    }
}

public class MultiplyFloatPropertyModifier : FloatPropertyModifier
{
    public float Value;

    public MultiplyFloatPropertyModifier(){}
    
    public MultiplyFloatPropertyModifier(float value)
    {
        this.Value = value;
    }
    
    public override float ApplyModify(float value)
    {
        return Value * value;
    }
}

public class RoundFloatPropertyModifier : FloatPropertyModifier
{
    public override float ApplyModify(float value)
    {
        // Mathf.Round sends exact halves to the even neighbour, so 2.5 becomes 2 and 3.5 becomes
        // 4.
        return Mathf.Round(value);
    }
}

public class FloorFloatPropertyModifier : FloatPropertyModifier
{
    public override float ApplyModify(float value)
    {
        return Mathf.Floor(value);
    }
}

public class CeilFloatPropertyModifier : FloatPropertyModifier
{
    public override float ApplyModify(float value)
    {
        return Mathf.Ceil(value);
    }
}

public class ClampFloatPropertyModifier : FloatPropertyModifier
{
    public float Min;
    public float Max;

    public override float ApplyModify(float value)
    {
        return Mathf.Clamp(value, Min, Max);
    }
}

public class NestedFloatPropertyModifier : FloatPropertyModifier
{
    /// <summary>
    /// The amount added is this inner property's own modified Value, read on every call, so
    /// modifiers registered on it apply too; for example, inner raw 3 with Multiply(2) adds 6.
    /// </summary>
    public readonly Property<float> modifierProperty = new Property<float>();

    public override float ApplyModify(float value)
    {
        return value + modifierProperty.Value;
    }
}
}
