namespace FrameworkNs
{
    /// <summary>
    /// 可启动的模块
    /// </summary>
    public interface IStartableModule
    {
        /// <summary>
        /// 开始
        /// </summary>
        void OnStart();

        /// <summary>
        /// 结束
        /// </summary>
        void OnStop();
    }
}
