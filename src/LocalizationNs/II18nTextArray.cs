/*
 * Localized text array readable by index or as raw array.
 */
namespace FrameworkNs.LocalizationNs
{
    /// <summary>
    /// 支持国际化数组
    /// </summary>
    public interface II18nTextArray
    {
        string this[int index] { get; }
        string[] RawArray { get; }
    }
}
