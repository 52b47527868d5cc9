/*
 * Declares a search interface whose AllowSearch defaults to true, and a value proxy that forwards
 * each get and set of Value to the two delegates it was built with.
 */
using FrameworkNs;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using UnityEngine;
namespace FrameworkNs
{
    public interface ISearchable
    {
        void SetSearchString(string searchString, bool notifyUpdate);
        public bool AllowSearch => true;
    }
    public class CommonValueProxy<TValue> : IValueProxy<TValue>
    {
        Func<TValue> getValue;
        Action<TValue> setValue;
        public TValue Value { get => getValue.Invoke(); set => setValue.Invoke(value); }
        public CommonValueProxy([NotNull]Func<TValue> getValue,[NotNull]Action<TValue> setValue) { this.getValue = getValue; this.setValue = setValue; }
    }
}
