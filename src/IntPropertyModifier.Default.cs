/*
 * Supplies int modifiers for the property modifier chain: arithmetic with a configurable operand,
 * clamping, and addition or multiplication by a fixed int.
 */
using System;
using UnityEngine;

namespace FrameworkNs
{
public class MathIntPropertyModifier : IntPropertyModifier
{
    public MathType Type;
    public bool IsFirst;
    /// <summary>
    /// Stored as a float; the (int) cast truncates toward zero, so 2.9 acts as 2 and -2.9 acts as
    /// -2.
    /// </summary>
    public float Value;
    /// <summary>
    /// Chooses whether Multiply, Divide and Mod use the truncated Value in integer math, or the
    /// full float with the result truncated; Add, Subtract, Min and Max truncate Value in both
    /// modes.
    /// </summary>
    public bool UseIntValue;

    public override int ApplyModify(int value)
    {
        if (UseIntValue)
        {
            switch (Type)
            {
                case MathType.Add:
                    return (int)Value + value;
                case MathType.Subtract:
                    return IsFirst ? (int)Value - value : value - (int)Value;
                case MathType.Multiply:
                    return (int)Value * value;
                case MathType.Divide:
                    // Integer division: with input 7 and Value 2.5 this gives 7 / 2 = 3, and a
                    // Value that truncates to 0 makes it throw DivideByZeroException.
                    return IsFirst ? (int)Value / value : value / (int)Value;
                case MathType.Mod:
                    return IsFirst ? (int)Value % value : value % (int)Value;
                case MathType.Min:
                    return Mathf.Min((int)Value, value);
                case MathType.Max:
                    return Mathf.Max((int)Value, value);
            }
            
            return value;
        }
        else
        {
            switch (Type)
            {
                case MathType.Add:
                    return (int)Value + value;
                case MathType.Subtract:
                    return IsFirst ? (int)Value - value : value - (int)Value;
                case MathType.Multiply:
                    // Float path: with Value 2.5 and input 3 this gives (int)7.5 = 7, where the
                    // integer path gives 2 * 3 = 6.
                    return (int)(Value * value);
                case MathType.Divide:
                    // With input 7 and Value 2.5 this gives (int)2.8 = 2.
                    return (int)(IsFirst ? (Value / value) : (value / Value));
                case MathType.Mod:
                    return (int)(IsFirst ? (Value % value) : (value % Value));
                case MathType.Min:
                    return Mathf.Min((int)Value, value);
                case MathType.Max:
                    return Mathf.Max((int)Value, value);
            }
            
            return value;
        }
    }
    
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
}

public class ClampIntPropertyModifier : IntPropertyModifier
{
    public int Min;
    public int Max;

    public override int ApplyModify(int value)
    {
        return Mathf.Clamp(value, Min, Max);
    }
}

public class PlusIntPropertyModifier : IntPropertyModifier
{
    public int Value;

    public PlusIntPropertyModifier() { }

    public PlusIntPropertyModifier(int value)
    {
        this.Value = value;
    }

    public override int ApplyModify(int value)
    {
        return Value + value;
    }
}

public class MultiplyIntPropertyModifier : IntPropertyModifier
{
    public int Value;
    
    public MultiplyIntPropertyModifier() { }

    public MultiplyIntPropertyModifier(int value)
    {
        this.Value = value;
    }
    
    public override int ApplyModify(int value)
    {
        return Value * value;
    }
}
}
