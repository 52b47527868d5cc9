/*
 * Maps between DefineLanguage enum members and the short names taken from each member's
 * Description attribute. It also resolves any Language to a DefineLanguage by walking culture
 * parents. The static constructor fills the two name tables once, and the
 * Language-to-DefineLanguage table fills lazily as conversions succeed. Languages that cannot be
 * resolved map to English.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace FrameworkNs.LocalizationNs
{
    public static class LanguageUtility
    {
        private static Dictionary<DefineLanguage, string> defineLanguageShortNameDict;
        private static Dictionary<string, DefineLanguage> shortNameDefineLanguageDict;
        /// <summary>
        /// Caches successful conversions only; misses are recomputed on every call.
        /// </summary>
        private static Dictionary<Language, DefineLanguage> languagesDefineLanguageDict;
        
        public static IReadOnlyDictionary<DefineLanguage, string> DefineLanguageShortNames => defineLanguageShortNameDict;
        static LanguageUtility()
        {
            defineLanguageShortNameDict = new Dictionary<DefineLanguage, string>();
            shortNameDefineLanguageDict = new Dictionary<string, DefineLanguage>();
            languagesDefineLanguageDict = new Dictionary<Language, DefineLanguage>();
            var defineLanguageType = typeof(DefineLanguage);
            var names = Enum.GetNames(defineLanguageType);
            foreach(var name in names)
            {
                var field = defineLanguageType.GetField(name);
                if (field == null) continue;
                
                var attr = field.GetCustomAttribute<DescriptionAttribute>();
                // Members with no Description, or an empty one, get no short name and appear in
                // neither table.
                if (attr == null) continue;
                var value = field.GetValue(null);
                if (!(value is DefineLanguage dl)) continue;

                var shortName = attr.Description;
                if (string.IsNullOrEmpty(shortName)) continue;
                defineLanguageShortNameDict[dl] = shortName;
                // If two members share a description, the member enumerated later overwrites this
                // reverse entry.
                shortNameDefineLanguageDict[shortName] = dl;
            }
        }

        /// <summary>
        /// 获取定义语言对应的语言，没有则返回 Undefined。
        /// </summary>
        /// <param name="defineLanguage"></param>
        /// <returns></returns>
        public static Language GetDefineLanguage(DefineLanguage defineLanguage)
        {
            if (defineLanguageShortNameDict.TryGetValue(defineLanguage, out var shortName))
            {
                return new Language(shortName);
            }
            return Language.Undefined;
        }

        private static DefineLanguage ConvertToSupportedDefineLanguage(Language language)
        {
            if (!language.IsValid)
            {
                // Null or empty names, unknown cultures and cultures with no described ancestor
                // all fall back to English.
                return DefineLanguage.English;
            }

            if (languagesDefineLanguageDict.TryGetValue(language, out var defineLanguage))
            {
                return defineLanguage;
            }
            
            CultureInfo culture;
            try
            {
                culture = CultureInfo.GetCultureInfo(language.Name);
            }
            catch (CultureNotFoundException)
            {
                return DefineLanguage.English;
            }
            const int TimesLimits = 10;
            var times = TimesLimits;
            while (times-- > 0)
            {
                if (string.IsNullOrEmpty(culture.Name)) break;

                var name = culture.Name;
                // Looks up the culture's canonical name exactly and case-sensitively. For example,
                // if a member's Description is "en", Language("en-GB") misses, its parent "en"
                // hits, and en-GB is then cached under that member.
                if (shortNameDefineLanguageDict.TryGetValue(name, out var dl))
                {
                    languagesDefineLanguageDict[language] = dl;
                    return dl;
                }
                culture = culture.Parent;
            }

            return DefineLanguage.English;
        }

        public static bool TryGetSupportedSystemLanguage(this I18nManager i18nManager, DefineLanguage defineLanguage, out Language supportedLanguage)
        {
            // Returns the first supported entry, in list order, whose converted value equals
            // defineLanguage. Because unresolved entries convert to English, a request for English
            // can match one of those entries.
            foreach(var lang in i18nManager.SupportedLanguageInfos)
            {
                if (ConvertToSupportedDefineLanguage(lang.Language) == defineLanguage)
                {
                    supportedLanguage = lang.Language;
                    return true;
                }
            }
            supportedLanguage = Language.Undefined;
            return false;
        }

        /// <summary>
        /// Uses the same conversion as TryGetSupportedSystemLanguage, so the result is English when
        /// nothing resolves.
        /// </summary>
        public static DefineLanguage ToDefineLanguage(this Language language) 
        {
            return ConvertToSupportedDefineLanguage(language);
        }

    }
}
