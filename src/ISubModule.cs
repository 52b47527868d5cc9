namespace FrameworkNs
{
    /// <summary>
    /// 子模块
    /// </summary>
    public interface ISubModule
    {
    }
}
