namespace FrameworkNs.UINs
{
    /// <summary>
    /// 可选择 UI 元素
    /// </summary>
    public interface ISelectableElement
    {
        /// <summary>
        /// 选择组
        /// </summary>
        ISelectableElementGroup Group { get; set; }

        /// <summary>
        /// 是否被选中
        /// </summary>
        bool IsSelect { get; }

        /// <summary>
        /// 更新可选择状态
        /// </summary>
        /// <param name="isSelect">是否被选择中</param>
        void UpdateState(bool isSelect);

        /// <summary>
        /// 执行选择
        /// </summary>
        void DoSelect();
    }
}
