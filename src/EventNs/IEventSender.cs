namespace FrameworkNs.EventNs
{
    /// <summary>
    /// 事件的发送者
    /// </summary>
    public interface IEventSender
    {
    }
}
