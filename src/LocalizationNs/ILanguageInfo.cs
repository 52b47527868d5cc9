namespace FrameworkNs.LocalizationNs
{
    /// <summary>
    /// 语言信息
    /// </summary>
    public interface ILanguageInfo
    {
        /// <summary>
        /// 枚举
        /// </summary>
        Language Language { get; }

        /// <summary>
        /// 缩写名
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// 英文名
        /// </summary>
        string EnglishName { get; }

        /// <summary>
        /// 本地名
        /// </summary>
        string NativeName { get; }

        /// <summary>
        /// 显示名，用于界面显示，优先使用本地名，若为空则使用英文名，若为空则返回缩写名
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// 翻译完整度
        /// </summary>
        float Progress { get; }
    }
}
