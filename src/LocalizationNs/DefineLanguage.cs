using System.ComponentModel;

namespace FrameworkNs.LocalizationNs
{
    /// <summary>
    /// 定义的语言
    /// </summary>
    public enum DefineLanguage
    {
        /// <summary>
        /// 未定义
        /// </summary>
        Undefine = -1,

        /// <summary>
        /// 简体中文
        /// </summary>
        [Description("zh-Hans")]
        SChinese = 0,

        /// <summary>
        /// 英语
        /// </summary>
        [Description("en")]
        English = 1,

        /// <summary>
        /// 繁体中文
        /// </summary>
        [Description("zh-Hant")]
        TChinese = 2,

        /// <summary>
        /// 日本语
        /// </summary>
        [Description("ja")]
        Japanese = 3,

        /// <summary>
        /// 韩语
        /// </summary>
        [Description("ko")]
        Korean = 4,

        /// <summary>
        /// 法国
        /// </summary>
        [Description("fr")]
        French = 5,

        /// <summary>
        /// 葡萄牙
        /// </summary>
        [Description("pt")]
        Portuguese = 6,

        /// <summary>
        /// 俄罗斯
        /// </summary>
        [Description("ru")]
        Russian = 8,

        /// <summary>
        /// 德国
        /// </summary>
        [Description("de")]
        German = 9,

        /// <summary>
        /// 泰国
        /// </summary>
        [Description("th")]
        Thai = 10,
        
        /// <summary>
        /// 阿拉伯语
        /// </summary>
        [Description("ar")]
        Arabic = 11,

        /// <summary>
        /// 保加利亚
        /// </summary>
        [Description("bg")]
        Bulgarian = 12,

        /// <summary>
        /// 捷克
        /// </summary>
        [Description("cs")]
        Czech = 13,

        /// <summary>
        /// 丹麦
        /// </summary>
        [Description("da")]
        Danish = 14,

        /// <summary>
        /// 荷兰
        /// </summary>
        [Description("nl")]
        Dutch = 15,

        /// <summary>
        /// 芬兰
        /// </summary>
        [Description("fi")]
        Finnish = 16,

        /// <summary>
        /// 希腊
        /// </summary>
        [Description("el")]
        Greek = 17,

        /// <summary>
        /// 匈牙利
        /// </summary>
        [Description("hu")]
        Hungarian = 18,

        /// <summary>
        /// 印度尼西亚
        /// </summary>
        [Description("id")]
        Indonesian = 19,

        /// <summary>
        /// 意大利
        /// </summary>
        [Description("it")]
        Italian = 20,

        /// <summary>
        /// 挪威
        /// </summary>
        [Description("no")]
        Norwegian = 21,

        /// <summary>
        /// 波兰
        /// </summary>
        [Description("pl")]
        Polish = 22,

        /// <summary>
        /// 罗马尼亚
        /// </summary>
        [Description("ro")]
        Romanian = 23,

        /// <summary>
        /// 西班牙
        /// </summary>
        [Description("es")]
        Spanish = 24,

        /// <summary>
        /// 瑞典
        /// </summary>
        [Description("sv")]
        Swedish = 26,

        /// <summary>
        /// 土耳其
        /// </summary>
        [Description("tr")]
        Turkish = 27,

        /// <summary>
        /// 乌克兰
        /// </summary>
        [Description("uk")]
        Ukrainian = 28,

        /// <summary>
        /// 越南
        /// </summary>
        [Description("vi")]
        Vietnamese = 29,
    }
}
