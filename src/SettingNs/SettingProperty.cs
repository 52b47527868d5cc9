/*
 * Tracks one editable setting as a default, an applied raw value and a pending modify value, plus
 * a flag for a pending change. Editing sets the modify value and the flag; Apply copies modify
 * into raw, Revert copies raw back into modify, both clearing the flag, and Reset applies a
 * default. Events fire only when a value really differs under the comparer, and the WithoutNotice
 * setters bypass both events and the flag.
 */
using System;
using UnityEngine;

namespace FrameworkNs.SettingNs
{
    [Serializable]
    public class SettingProperty<T> : ISettingProperty<T>
    {
        /// <summary>
        /// When set, Reset calls this instead of using the stored default, and falls back to that
        /// default if it throws.
        /// </summary>
        public Func<T> GetDefaultValue { get; set; }

        /// <summary>
        /// The private fields carry SerializeField so Unity stores them; the events, the default
        /// getter and the comparer are not among the serialized fields.
        /// </summary>
        [SerializeField]
        private bool isModify = false;
        public bool IsModify => this.isModify;

        [SerializeField]
        private T defaultValue;
        public T DefaultValue => this.defaultValue;

        [SerializeField]
        private T rawValue;
        public T RawValue => this.rawValue;

        [SerializeField]
        private T modifyValue;
        public T ModifyValue
        {
            get => this.modifyValue;
            set => this.SetModifyValue(value);
        }

        /// <summary>
        /// When null, EqualityComparer&lt;T&gt;.Default is used.
        /// </summary>
        private System.Collections.Generic.EqualityComparer<T> equalityComparer;
        public System.Collections.Generic.EqualityComparer<T> EqualityComparer
        {
            get => this.equalityComparer;
            set => this.equalityComparer = value;
        }

        public event SettingPropertyModifyStateChanged OnModifyStateChanged;
        public event SettingPropertyValueChanged<T> OnRawValueChanged;
        public event SettingPropertyValueChanged<T> OnModifyValueChanged;

        /// <summary>
        /// Leaves all three values at default(T).
        /// </summary>
        public SettingProperty(SettingPropertyValueChanged<T> onRawValueChanged = null,
                SettingPropertyValueChanged<T> onModifyValueChanged = null)
        {
            this.OnRawValueChanged = onRawValueChanged;
            this.OnModifyValueChanged = onModifyValueChanged;
        }

        public SettingProperty(T rawValue,
                SettingPropertyValueChanged<T> onRawValueChanged = null,
                SettingPropertyValueChanged<T> onModifyValueChanged = null)
        {
            // The default becomes default(T), and modify starts equal to raw.
            this.Initialize(defaultValue: default(T), rawValue);
            this.OnRawValueChanged = onRawValueChanged;
            this.OnModifyValueChanged = onModifyValueChanged;
        }

        public SettingProperty(T defaultValue, T rawValue,
                SettingPropertyValueChanged<T> onRawValueChanged = null,
                SettingPropertyValueChanged<T> onModifyValueChanged = null)
        {
            this.Initialize(defaultValue, rawValue);
            this.OnRawValueChanged = onRawValueChanged;
            this.OnModifyValueChanged = onModifyValueChanged;
        }

        /// <summary>
        /// Sets the values directly, without events and without touching the modified flag.
        /// </summary>
        public void Initialize(T defaultValue, T rawValue)
        {
            this.defaultValue = defaultValue;
            this.rawValue = rawValue;
            this.modifyValue = rawValue;
        }

        public void SetRawValue(T rawValue)
        {
            if (this.Equals(this.rawValue, rawValue))
            {
                return;
            }

            this.rawValue = rawValue;
            this.InvokeRawValueChanged();
        }

        public void SetRawValueWithoutNotice(T rawValue)
        {
            this.rawValue = rawValue;
        }

        /// <summary>
        /// An equal value returns early, changing neither flag nor event; a differing one sets the
        /// flag, which fires OnModifyStateChanged only on a false-to-true change, then fires
        /// OnModifyValueChanged.
        /// </summary>
        public void SetModifyValue(T modifyValue)
        {
            if (this.Equals(this.modifyValue, modifyValue))
            {
                return;
            }

            this.modifyValue = modifyValue;

            this.SetModifyState(true);
            this.InvokeModifyValueChanged();
        }

        /// <summary>
        /// Does not set the modified flag either.
        /// </summary>
        public void SetModifyValueWithoutNotice(T modifyValue)
        {
            this.modifyValue = modifyValue;
        }

        public void SetModifyValueAndApply(T modifyValue)
        {
            this.SetModifyValue(modifyValue);
            this.Apply();
        }

        public SettingProperty<T> AddRawValueChangedCallbackAndInvokeOnce(SettingPropertyValueChanged<T> onRawValueChanged)
        {
            if (onRawValueChanged != null)
            {
                this.OnRawValueChanged += onRawValueChanged;
            }

            // Fires the whole event, so every earlier subscriber is also called with the current
            // raw value, even when the argument is null.
            this.InvokeRawValueChanged();
            return this;
        }

        public SettingProperty<T> AddModifyValueChangedCallbackAndInvokeOnce(SettingPropertyValueChanged<T> onModifyValueChanged)
        {
            // Removing first keeps the callback subscribed once even when added repeatedly; the
            // raw variant has no such step.
            if (onModifyValueChanged != null)
            {
                this.OnModifyValueChanged -= onModifyValueChanged;
                this.OnModifyValueChanged += onModifyValueChanged;
            }

            this.InvokeModifyValueChanged();
            return this;
        }

        public SettingProperty<T> RemoveModifyValueChangedCallbackAndInvokeOnce(SettingPropertyValueChanged<T> onModifyValueChanged)
        {
            if (onModifyValueChanged != null)
            {
                this.OnModifyValueChanged -= onModifyValueChanged;
            }

            return this;
        }

        /// <summary>
        /// Example: raw 1, modify 3, flagged: modify becomes 1 with OnModifyValueChanged(1), then
        /// the flag clears and OnModifyStateChanged fires.
        /// </summary>
        public void Revert()
        {
            this.SetModifyValue(this.rawValue);
            this.SetModifyState(false);
        }

        /// <summary>
        /// Example: raw 1, modify 3: raw becomes 3 and OnRawValueChanged(3) fires, then the flag
        /// clears; if both were already equal only the flag changes.
        /// </summary>
        public void Apply()
        {
            this.SetRawValue(this.modifyValue);
            this.SetModifyState(false);
        }

        /// <summary>
        /// Example: default 0, raw and modify 1: modify becomes 0 and is flagged, then Apply sets
        /// raw to 0 and clears the flag.
        /// </summary>
        public void Reset()
        {
            T modifyValue = this.defaultValue;
            if (this.GetDefaultValue != null)
            {
                try
                {
                    modifyValue = this.GetDefaultValue.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            this.SetModifyValueAndApply(modifyValue);
        }

        private void SetModifyState(bool modify)
        {
            if (modify == this.isModify)
            {
                return;
            }

            this.isModify = modify;
            this.OnModifyStateChanged?.Invoke();
        }

        private void InvokeRawValueChanged()
        {
            this.OnRawValueChanged?.Invoke(this.rawValue);
        }

        private void InvokeModifyValueChanged()
        {
            this.OnModifyValueChanged?.Invoke(this.modifyValue);
        }

        private bool Equals(T t1, T t2)
        {
            if (this.equalityComparer == null)
                return System.Collections.Generic.EqualityComparer<T>.Default.Equals(t1, t2);
            return this.equalityComparer.Equals(t1, t2);
        }
    }
}
