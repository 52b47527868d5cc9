namespace FrameworkNs.RedPointNs
{
    /// <summary>
    /// 红点
    /// </summary>
    public interface IRedPoint
    {
        /// <summary>
        /// 种类Id
        /// </summary>
        int TypeId { get; }
    }
}
