namespace FrameworkNs.UINs
{
    /// <summary>
    /// 可选择元素的组
    /// </summary>
    public interface ISelectableElementGroup
    {
        /// <summary>
        /// 是否允许关闭选择（默认为 false）
        /// </summary>
        bool AllowSwitchOff { get; set; }

        /// <summary>
        /// 注册选择元素
        /// </summary>
        void RegisterElement(ISelectableElement selectableElement);

        /// <summary>
        /// 注销选择元素
        /// </summary>
        void UnregisterElement(ISelectableElement selectableElement);

        /// <summary>
        /// 通知选中
        /// </summary>
        void NotifySelect(ISelectableElement selectableElement);
    }
}
