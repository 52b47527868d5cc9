namespace FrameworkNs
{
    /// <summary>
    /// 可固定更新
    /// </summary>
    public interface IFixedUpdatable
    {
        /// <summary>
        /// 固定更新
        /// </summary>
        void OnFixedUpdate(float dt);
    }
}
