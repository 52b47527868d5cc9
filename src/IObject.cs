namespace FrameworkNs
{
    /// <summary>
    /// 由ObjectManager管理的对象
    /// </summary>
    public interface IObject
    {
    }
}
