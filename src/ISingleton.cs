namespace FrameworkNs
{
    /// <summary>
    /// 单例
    /// </summary>
    public interface ISingleton
    {
    }
}
