/*
 * Localization factory that produces an ILocalization per Language. It needs Init before use,
 * exposes the known text keys, a fallback localization and the supported language infos, and lets
 * per-language sub-factories be registered and unregistered.
 */
using System.Collections.Generic;

namespace FrameworkNs.LocalizationNs
{
    /// <summary>
    /// 多语言字符串
    /// </summary>
    public interface ILocalizationFactory : IFactory<Language, ILocalization>
    {
        void Init();
        HashSet<string> Keys { get; }
        ILocalization Fallback { get; }
        IReadOnlyList<ILanguageInfo> SupportedLanguageInfos { get; }

        void RegisterSubFactory(ISubLocalizationFactory subLocalizationFactory);
        void UnregisterSubFactory(ISubLocalizationFactory subLocalizationFactory);
    }

    public interface ISubLocalizationFactory : IFactory<ILocalization>
    {
        ILanguageInfo Info { get; }
    }
}
