/*
 * Localized text dictionary, readable by key or through its raw backing dictionary.
 */
using System.Collections.Generic;

namespace FrameworkNs.LocalizationNs
{
    /// <summary>
    /// 支持国际化字典
    /// </summary>
    public interface II18nTextDict<TKey>
    {
        string this[TKey key] { get; }
        Dictionary<TKey, string> RawDict { get; }
    }
}
