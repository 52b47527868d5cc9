namespace FrameworkNs
{
    /// <summary>
    /// 模块
    /// </summary>
    public interface IModule
    {
    }
}
