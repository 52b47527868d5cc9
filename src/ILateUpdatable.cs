namespace FrameworkNs
{
    /// <summary>
    /// 可延迟更新
    /// </summary>
    public interface ILateUpdatable
    {
        /// <summary>
        /// 延迟更新
        /// </summary>
        void OnLateUpdate(float dt);
    }
}
