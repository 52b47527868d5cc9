namespace FrameworkNs.EventNs
{
    /// <summary>
    /// 事件的监听者
    /// </summary>
    public interface IEventListener
    {
    }
}
