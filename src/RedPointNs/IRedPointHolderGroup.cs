namespace FrameworkNs.RedPointNs
{
    /// <summary>
    /// 监听多个路径的红点持有者组
    /// </summary>
    public interface IRedPointHolderGroup
    {
    }
}
