/*
 * Value whose raw value can be overridden by registered owners, raising OnValueChanged on change.
 * The mutating methods return a bool, and owners must not be null.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace FrameworkNs.UtilitiesNs
{
    public interface IOverridableProperty<T>
    {
        T RawValue { get; }

        T Value { get; }
        event Action<T> OnValueChanged;

        bool SetRawValue(T value);
        bool RegisterOverride([NotNull] object owner, T value);
        bool UnregisterOverride([NotNull] object owner);
        bool ClearOverride();
        bool CleanSetRawValue(T value);
    }
}
