namespace FrameworkNs.SettingNs
{
    /// <summary>
    /// 设置
    /// </summary>
    public interface ISetting
    {
    }
}
