/*
 * Creates an IPropertyAccessor for a named or reflected property by looking up a factory keyed by
 * the property's exact type. The table is prefilled for the built-in numeric types, bool, string
 * and the Unity vector types, and callers can add factories for other types. The lookup returns
 * null when the property or a matching factory is missing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;



namespace FrameworkNs
{
public static class PropertyAccessorUtility
{
    /// <summary>
    /// Covers instance and static members of any visibility, plus public and protected static
    /// members of base classes.
    /// </summary>
    private const BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic |
                                              BindingFlags.Instance | BindingFlags.Static |
                                              BindingFlags.FlattenHierarchy;


    private static Dictionary<Type, Func<PropertyInfo, object, IPropertyAccessor>> accessorFactories;


    public static void RegisterPropertyAccessor<T>(Func<PropertyInfo, object, IPropertyAccessor> factory)
    {
        // The first factory for a type wins: later registrations, including any attempt to replace
        // a built-in type, are ignored.
        if (accessorFactories.ContainsKey(typeof(T))) return;

        accessorFactories[typeof(T)] = factory;
    }

    public static IPropertyAccessor GetPropertyAccessor(Type targetType, object target, string propertyName)
    {
        // GetProperty throws AmbiguousMatchException if several properties share the name.
        var p = targetType.GetProperty(propertyName, bindingFlags);
        if (p == null) return null;

        return GetPropertyAccessor(p, target);
    }

    public static IPropertyAccessor GetPropertyAccessor(PropertyInfo propertyInfo, object target)
    {
        // Matches the exact type only: an int property gets ReflectionPropertyAccessor<int>, while
        // int?, enum or Color properties get null.
        accessorFactories.TryGetValue(propertyInfo.PropertyType, out var factory);
        if (factory == null) return null;

        return factory.Invoke(propertyInfo, target);
    }

    static PropertyAccessorUtility()
    {
        // The static constructor fills this before any member runs, so RegisterPropertyAccessor
        // never sees a null dictionary.
        accessorFactories = new Dictionary<Type, Func<PropertyInfo, object, IPropertyAccessor>>()
        {
            {typeof(byte), (p, o) => new ReflectionPropertyAccessor<byte>(p ,o)},
            {typeof(sbyte), (p, o) => new ReflectionPropertyAccessor<sbyte>(p ,o)},

            {typeof(short), (p, o) => new ReflectionPropertyAccessor<short>(p ,o)},
            {typeof(ushort), (p, o) => new ReflectionPropertyAccessor<ushort>(p ,o)},

            {typeof(int), (p, o) => new ReflectionPropertyAccessor<int>(p ,o)},
            {typeof(uint), (p, o) => new ReflectionPropertyAccessor<uint>(p ,o)},

            {typeof(long), (p, o) => new ReflectionPropertyAccessor<long>(p ,o)},
            {typeof(ulong), (p, o) => new ReflectionPropertyAccessor<ulong>(p ,o)},

            {typeof(float), (p, o) => new ReflectionPropertyAccessor<float>(p ,o)},
            {typeof(double), (p, o) => new ReflectionPropertyAccessor<double>(p ,o)},
            {typeof(decimal), (p, o) => new ReflectionPropertyAccessor<decimal>(p ,o)},

            {typeof(bool), (p, o) => new ReflectionPropertyAccessor<bool>(p ,o)},
            {typeof(string), (p, o) => new ReflectionPropertyAccessor<string>(p ,o)},


            {typeof(UnityEngine.Vector2), (p, o) => new ReflectionPropertyAccessor<UnityEngine.Vector2>(p ,o)},
            {typeof(UnityEngine.Vector2Int), (p, o) => new ReflectionPropertyAccessor<UnityEngine.Vector2Int>(p ,o)},

            {typeof(UnityEngine.Vector3), (p, o) => new ReflectionPropertyAccessor<UnityEngine.Vector3>(p ,o)},
            {typeof(UnityEngine.Vector3Int), (p, o) => new ReflectionPropertyAccessor<UnityEngine.Vector3Int>(p ,o)},

            {typeof(UnityEngine.Vector4), (p, o) => new ReflectionPropertyAccessor<UnityEngine.Vector4>(p ,o)},
        };
    }
}
}
