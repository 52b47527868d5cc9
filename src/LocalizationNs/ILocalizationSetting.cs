namespace FrameworkNs.LocalizationNs
{
    /// <summary>
    /// 语言的设置
    /// </summary>
    public interface ILocalizationSetting
    {
    }
}
