namespace FrameworkNs
{
    /// <summary>
    /// 值代理
    /// </summary>
    public interface IValueProxy<TValue>
    {
        /// <summary>
        /// Reads and writes go through the proxy, so storage can live elsewhere.
        /// </summary>
        TValue Value { get; set; }
    }
}
