namespace FrameworkNs
{
    /// <summary>
    /// 进度值
    /// </summary>
    public interface IProgressValue
    {
        /// <summary>
        /// 进度 [0, 1]
        /// </summary>
        float Progress { get; }
    }
}
