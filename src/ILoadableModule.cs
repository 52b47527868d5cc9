namespace FrameworkNs
{
    /// <summary>
    /// 可加载的模块
    /// </summary>
    public interface ILoadableModule
    {
        /// <summary>
        /// 加载
        /// </summary>
        void OnLoad();

        /// <summary>
        /// 卸载
        /// </summary>
        void OnUnload();
    }
}
