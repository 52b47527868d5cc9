namespace FrameworkNs
{
    /// <summary>
    /// 可初始化的模块
    /// </summary>
    public interface IInitializableModule
    {
        /// <summary>
        /// 初始化
        /// </summary>
        void OnCreate();

        /// <summary>
        /// 释放
        /// </summary>
        void OnDispose();
    }
}
