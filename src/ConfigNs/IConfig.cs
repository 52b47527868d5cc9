namespace FrameworkNs.ConfigNs
{
    /// <summary>
    /// 配置
    /// </summary>
    public interface IConfig
    {
    }
}
