/*
 * Puts each supported language's file list into ordinal order, and sorts the supported languages
 * ordinally by short name, so the order does not depend on the machine's culture.
 */
using System;

namespace FrameworkNs.LocalizationNs
{
    public partial class LocalizationFactory
    {
        /// <summary>
        /// 固定语言文件与支持语言的顺序, 使合并结果不依赖目录枚举顺序
        /// </summary>
        private void SortLanguageFile()
        {
            foreach (var languageInfo in internalSupportedLanguageInfos.Values)
            {
                languageInfo.Files.Sort(StringComparer.Ordinal);
            }

            supportedLanguages.Sort((a, b) => string.CompareOrdinal(a.ShortName, b.ShortName));
        }
    }
}
