namespace FrameworkNs.SettingNs
{
    /// <summary>
    /// Receives only the current value, not the previous one.
    /// </summary>
    public delegate void SettingPropertyValueChanged<T>(T cur);
    /// <summary>
    /// Carries no arguments; handlers query the property for its new state.
    /// </summary>
    public delegate void SettingPropertyModifyStateChanged();

    /// <summary>
    /// 设置属性的接口
    /// </summary>
    public interface ISettingProperty
    {
        /// <summary>
        /// 还原所有修改
        /// </summary>
        void Revert();

        /// <summary>
        /// 应用设置值
        /// </summary>
        void Apply();

        /// <summary>
        /// 重置所有
        /// </summary>
        void Reset();
    }
    
    /// <summary>
    /// ModifyValue is an editable pending value; Apply and Revert decide whether RawValue takes it.
    /// </summary>
    public interface ISettingProperty<T> : ISettingProperty
    {
        /// <summary>
        /// 默认值
        /// </summary>
        T DefaultValue { get; }

        /// <summary>
        /// 内存值
        /// </summary>
        T RawValue { get; }

        /// <summary>
        /// 修改值
        /// </summary>
        T ModifyValue { get; set; }

        event SettingPropertyValueChanged<T> OnRawValueChanged;
        event SettingPropertyValueChanged<T> OnModifyValueChanged;
    }
}
