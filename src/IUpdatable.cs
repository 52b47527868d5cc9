namespace FrameworkNs
{
    /// <summary>
    /// 可更新
    /// </summary>
    public interface IUpdatable
    {
        /// <summary>
        /// 更新
        /// </summary>
        void OnUpdate(float dt);
    }
}
