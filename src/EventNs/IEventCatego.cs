namespace FrameworkNs.EventNs
{
    /// <summary>
    /// 事件类别: 每个类型只占一个事件位
    /// </summary>
    public interface IEventCatego
    {
    }
}
