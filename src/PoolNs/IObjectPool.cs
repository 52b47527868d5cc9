namespace FrameworkNs.PoolNs
{
    /// <summary>
    /// 对象池
    /// </summary>
    public interface IObjectPool
    {
        /// <summary>
        /// 池中对象数
        /// </summary>
        int Count { get; }

        /// <summary>
        /// 取出一个元素
        /// </summary>
        object TakeOne();

        /// <summary>
        /// 回收一个元素
        /// </summary>
        void Recycle(object obj);

        /// <summary>
        /// 清理对象池
        /// </summary>
        void Clear();
    }
}
