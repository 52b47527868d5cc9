namespace FrameworkNs.EventNs
{
    /// <summary>
    /// 事件参数
    /// </summary>
    public interface IEventArgs
    {
    }
}
