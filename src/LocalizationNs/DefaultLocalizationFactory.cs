/*
 * Supplies a minimal localization setup: one supported-language entry and a single translation
 * object that echoes each key back as its text when no value was given. Init must run first,
 * because CreateProduct and Fallback both return the same instance, which stays null until then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.LocalizationNs
{
    public class DefaultLocalizationFactory : ILocalizationFactory
    {
        private class LanguageInfo : ILanguageInfo
        {
            public Language Language { get; } 
            public string ShortName => Language.Name;

            public string EnglishName => Language.Name;

            public string NativeName => "默认";

            public string DisplayName => "默认";

            public float Progress { get; } = 1f;

            public LanguageInfo()
            {
                // Resolved through the DefineLanguage Description table, so if that member has no
                // short name this entry's Language is Undefined.
                Language = LanguageUtility.GetDefineLanguage(DefineLanguage.SChinese);
            }
        }
        private class DefaultLocalization : ILocalization
        {
            public bool TryGetText(string key, ref string value)
            {
                // Reports success for every key; a non-empty value from the caller is kept as is,
                // so the key only replaces a null or empty one.
                if (string.IsNullOrEmpty(value))
                {
                    value = key;
                }
                return true;
            }
        }
        private DefaultLocalization defaultLocalization;
        public ILocalization CreateProduct(Language type)
        {
            return defaultLocalization;
        }

        public void Init()
        {
            defaultLocalization = new DefaultLocalization();
        }

        public HashSet<string> Keys { get; } = new HashSet<string>();

        public ILocalization Fallback => defaultLocalization;

        public IReadOnlyList<ILanguageInfo> SupportedLanguageInfos { get; } = new List<ILanguageInfo>()
        {
            new LanguageInfo()
        };

        public void RegisterSubFactory(ISubLocalizationFactory subLocalizationFactory){}

        public void UnregisterSubFactory(ISubLocalizationFactory subLocalizationFactory){}
    }
}
