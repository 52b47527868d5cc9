namespace FrameworkNs.PoolNs
{
    /// <summary>
    /// 池对象
    /// </summary>
    public interface IPoolObject
    {
        /// <summary>
        /// 被取出时调用
        /// </summary>
        void OnTake();
        /// <summary>
        /// 被回收时调用
        /// </summary>
        void OnRecycle();
    }
}
