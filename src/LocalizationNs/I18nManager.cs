/*
 * Central runtime access point for localized text. It holds the language chosen through
 * SetLanguage, the ILocalization the factory produced for it, and an ordered list of text
 * post-processors. Lookups try the current ILocalization first and then the factory's Fallback,
 * and post-processors run only on hits from the current one. Each real language change bumps
 * runtimeVersion, which the nested cached text array and dictionary compare against so they
 * rebuild lazily. Init should run before SetLanguage, so that the factory is initialized and the
 * system language is known for GetAvailableLanguage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FrameworkNs.IoC;
using FrameworkNs.PoolNs;
using FrameworkNs.UtilitiesNs;
using System.Linq;
using System.Globalization;

namespace FrameworkNs.LocalizationNs
{
    [Service(true)]
    public class I18nManager
    {
        /// <summary>
        /// Never assigned in this class. SetLanguage, SupportedLanguageInfos and the lookups
        /// dereference it, so it has to be set before they run; only Init tolerates null.
        /// </summary>
        [DependencyInjection]
        private ILocalizationFactory localizationFactory;

        /// <summary>
        /// Set only by Init. It is the first candidate tried by the parameterless
        /// TryGetSupportedSystemLanguage, before the Unity system-language mapping.
        /// </summary>
        private Language systemLanguage;

        private Language currentLanguage;
        /// <summary>
        /// 本地化版本，每次变更后都将进行++。
        /// </summary>
        private ulong runtimeVersion;

        /// <summary>
        /// Product for currentLanguage. It is null until SetLanguage runs, or when the factory
        /// returns null, and in that case lookups use only the Fallback.
        /// </summary>
        private ILocalization l10n;

        public bool IsValid
        {
            get
            {
                // Before any SetLanguage, currentLanguage is default(Language) with a null Name,
                // which does not equal Undefined's empty Name, so validity then rests on l10n
                // being null.
                return this.l10n != null && this.currentLanguage != Language.Undefined;
            }
        }

        public Language CurrentLanguage
        {
            get
            {
                return this.currentLanguage;
            }
        }

        public IReadOnlyList<ILanguageInfo> SupportedLanguageInfos
        {
            get { return this.localizationFactory.SupportedLanguageInfos; }
        }

        public ILocalizationFactory LocalizationFactory
        {
            get
            {
                return this.localizationFactory;
            }
        }

        public ulong RuntimeVersion
        {
            get { return this.runtimeVersion; }
        }

        public event LanguageChanged OnLanguageChanged;

        /// <summary>
        /// RegisterTextPostProcess keeps this list sorted by ascending Priority, and
        /// TextPostProcess applies it in that order.
        /// </summary>
        private List<ITextPostProcess> textPostProcesses = new List<ITextPostProcess>();

        internal I18nManager() { }

        public void Init(Language systemLanguage)
        {
            // Bumped even though no language changed, so text arrays and dictionaries created
            // earlier rebuild on their next read.
            this.runtimeVersion++;

            this.systemLanguage = systemLanguage;
            this.localizationFactory?.Init();
        }

        public void SetLanguage(Language language)
        {
            //只有语言变更时才会增加版本号
            if (this.currentLanguage.Equals(language))
            {
                // Reached when Language equality matches, and that equality ignores case.
                // Switching from "en" to "EN" therefore creates no new product, keeps the version
                // and raises no event.
                return;
            }

            // The factory may return null. l10n is replaced before currentLanguage and the version
            // bump, so OnLanguageChanged handlers, and any text caches they read, already see the
            // new state.
            this.l10n = this.localizationFactory.CreateProduct(language);
            this.currentLanguage = language;
            this.runtimeVersion++;
            this.OnLanguageChanged?.Invoke(language);
        }
        /// <summary>
        /// 是否能找到可用的语言
        /// </summary>
        /// <returns></returns>
        public Language GetAvailableLanguage()
        {
            // Order of preference: the system language first, then en-US and zh-Hans, each
            // resolved to a supported entry by walking culture parents, and finally the first
            // supported entry.
            if (TryGetSupportedSystemLanguage(out var language))
            {
                return language;
            }

            var defaultLanguageNames = new string[]
            {
                "en-US",
                "zh-Hans",
            };
            foreach (var name in defaultLanguageNames)
            {
                // With only "en" supported, "en-US" matches on its parent culture and returns
                // Language("en").
                if (TryGetSupportedSystemLanguage(new Language(name), out var supportedLanguage)) return supportedLanguage;
            }

            // First() throws InvalidOperationException when the supported list is empty.
            return SupportedLanguageInfos.First().Language;
        }
        public bool TryGetSupportedSystemLanguage(out Language supportedLanguage)
        {
            // The language passed to Init wins. Unity's Application.systemLanguage is consulted
            // only when that language does not resolve to a supported entry.
            if (TryGetSupportedSystemLanguage(systemLanguage, out supportedLanguage)) return true;

            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    return TryGetSupportedSystemLanguage(new Language("en"), out supportedLanguage);
                case SystemLanguage.Japanese:
                    return TryGetSupportedSystemLanguage(new Language("ja"), out supportedLanguage);
                case SystemLanguage.Korean:
                    return TryGetSupportedSystemLanguage(new Language("ko"), out supportedLanguage);
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.Chinese:
                    return TryGetSupportedSystemLanguage(new Language("zh-Hans"), out supportedLanguage);
                case SystemLanguage.ChineseTraditional:
                    return TryGetSupportedSystemLanguage(new Language("zh-Hant"), out supportedLanguage);
                case SystemLanguage.German:
                    return TryGetSupportedSystemLanguage(new Language("de"), out supportedLanguage);
                case SystemLanguage.Thai:
                    return TryGetSupportedSystemLanguage(new Language("th"), out supportedLanguage);
                case SystemLanguage.Portuguese:
                    return TryGetSupportedSystemLanguage(new Language("pt"), out supportedLanguage);
                case SystemLanguage.French:
                    return TryGetSupportedSystemLanguage(new Language("fr"), out supportedLanguage);
            }

            // Reached for Unity languages without a case above; supportedLanguage is still
            // Undefined from the failed attempt on the Init language.
            return false;
        }
        public bool TryGetSupportedSystemLanguage(Language language, out Language supportedLanguage)
        {
            // An empty supported list returns before any culture lookup.
            if (SupportedLanguageInfos.Count <= 0)
            {
                supportedLanguage = Language.Undefined;
                return false;
            }

            // The pooled set holds the supported languages for this call only, and Language's own
            // equality makes membership checks case-insensitive.
            using (var hashSetScope = CollectionPool.GetHashSetScope<Language>())
            {
                var hashSet = hashSetScope.Collection;

                foreach (var value in SupportedLanguageInfos)
                {
                    hashSet.Add(value.Language);
                }

                CultureInfo culture;
                try
                {
                    // An unknown culture name raises CultureNotFoundException, which is turned
                    // into a plain false result.
                    culture = CultureInfo.GetCultureInfo(language.Name);
                }
                catch (CultureNotFoundException)
                {
                    supportedLanguage = Language.Undefined;
                    return false;
                }
                // Walks from the culture up through its parents, for example en-US, then en, then
                // the invariant culture, whose empty name stops the loop. Ten steps bound the
                // walk.
                const int TimesLimits = 10;
                int times = TimesLimits;
                while (times-- > 0)
                {
                    if (string.IsNullOrEmpty(culture.Name)) break;

                    // A match returns a Language built from the culture's own name, so its casing
                    // follows CultureInfo rather than the supported entry.
                    var lang = new Language(culture.Name);
                    if (hashSet.Contains(lang))
                    {
                        supportedLanguage = lang;
                        return true;
                    }
                    culture = culture.Parent;
                }

                supportedLanguage = Language.Undefined;

                return false;
            }
        }
        public bool IsSupportedLanguage(Language language)
        {
            // Unlike TryGetSupportedSystemLanguage, there is no parent walk here: "en-US" is not
            // supported when only "en" is listed. Only letter case is ignored.
            if (string.IsNullOrEmpty(language.Name))
            {
                return false;
            }
            
            foreach(var value in this.SupportedLanguageInfos)
            {
                if (value.Language == language)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries every non-empty history entry against the current product in index order, and only
        /// a hit there is post-processed. The Fallback is queried with Current, and its result is
        /// returned as is.
        /// </summary>
        public string GetText(StringUsageHistory stringUsageHistory, string defaultValue= null)
        {
            // An invalid history returns defaultValue untouched, which may be null.
            if (!stringUsageHistory.IsValid)
            {
                return defaultValue;
            }
            if (string.IsNullOrEmpty(defaultValue))
            {
                // With no default given, the first non-empty entry becomes both the seed text and
                // the value returned when nothing matches.
                for (int i = 0; i < stringUsageHistory.Count; i++)
                {
                    if (!string.IsNullOrEmpty(stringUsageHistory[i]))
                    {
                        defaultValue = stringUsageHistory[i];
                        break;
                    }
                }
            }
            // With nothing to consult, the try block is skipped and the chosen default is
            // returned.
            if(l10n == null && this.localizationFactory.Fallback == null)
            {
                return defaultValue;
            }
            try
            {
                string text = defaultValue;
                if (this.l10n != null)
                {
                    for (int i = 0;i < stringUsageHistory.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(stringUsageHistory[i]) && this.l10n.TryGetText(stringUsageHistory[i], ref text))
                        {
                            return TextPostProcess(text);
                        }
                    }
                }
                // The Fallback works on the seeded text; with DefaultLocalization, a non-empty
                // text stays unchanged.
                this.localizationFactory.Fallback?.TryGetText(stringUsageHistory.Current, ref text);
                return text;
            }
            catch (Exception e)
            {
                // Any exception from a product, a post-processor or the Fallback is logged, and
                // the default is returned.
                Debug.LogException(e);
                return defaultValue;
            }
        }
        /// <summary>
        /// Mirrors the history-based GetText but formats with args. Every exit applies
        /// string.Format to a non-empty text, including the invalid-history and no-source paths,
        /// while empty results come back unformatted.
        /// </summary>
        public string GetFormartText(StringUsageHistory stringUsageHistory, string defaultFormart, params object[] args)
        {
            if (!stringUsageHistory.IsValid)
            {
                if (!string.IsNullOrEmpty(defaultFormart))
                {
                    return string.Format(defaultFormart, args);
                }
                return defaultFormart;
            }
            if (string.IsNullOrEmpty(defaultFormart))
            {
                for (int i = 0; i < stringUsageHistory.Count; i++)
                {
                    if (!string.IsNullOrEmpty(stringUsageHistory[i]))
                    {
                        defaultFormart = stringUsageHistory[i];
                        break;
                    }
                }
            }
            if (l10n == null && this.localizationFactory.Fallback == null)
            {
                if (!string.IsNullOrEmpty(defaultFormart))
                {
                    return string.Format(defaultFormart, args);
                }
                return defaultFormart;
            }
            try
            {
                string text = defaultFormart;
                if (this.l10n != null)
                {
                    for (int i = 0; i < stringUsageHistory.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(stringUsageHistory[i]) && this.l10n.TryGetText(stringUsageHistory[i], ref text))
                        {
                            // Formatting happens before post-processing, so processors see the
                            // final text with the arguments already inserted.
                            text = string.IsNullOrEmpty(text) ? text : string.Format(text, args);
                            return TextPostProcess(text);
                        }
                    }
                }
                this.localizationFactory.Fallback?.TryGetText(stringUsageHistory.Current, ref text);
                // Output from the Fallback is formatted but not post-processed.
                text = string.IsNullOrEmpty(text) ? text : string.Format(text, args);
                return text;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (!string.IsNullOrEmpty(defaultFormart))
                {
                    return string.Format(defaultFormart, args);
                }
                return defaultFormart;
            }
        }
        /// <summary>
        /// Seeds text with defaultValue, or with the identity when that is empty. For example,
        /// GetText("btn_ok") with no current product and DefaultLocalization as Fallback returns
        /// "btn_ok".
        /// </summary>
        public string GetText(string identity, string defaultValue = null)
        {
            try
            {
                string text = string.IsNullOrEmpty(defaultValue) ? identity : defaultValue;

                // A miss, or no current product, goes to the Fallback, and that result skips
                // post-processing.
                if (this.l10n == null || !this.l10n.TryGetText(identity, ref text))
                {
                    this.localizationFactory.Fallback?.TryGetText(identity, ref text);
                    return text;
                }

                return TextPostProcess(text);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return string.IsNullOrEmpty(defaultValue) ? identity : defaultValue;
            }
        }
        public string GetFormartText(string identity, string defaultFormart, params object[] args)
        {
            try
            {
                string text = string.IsNullOrEmpty(defaultFormart) ? identity : defaultFormart;
                // Same flow as GetText(identity). Null or empty args skip string.Format, so braces
                // in the text are returned literally.
                if (this.l10n == null || !this.l10n.TryGetText(identity, ref text))
                {
                    this.localizationFactory.Fallback?.TryGetText(identity, ref text);
                    if(args == null || args.Length == 0)
                    {
                        return text;
                    }
                    return string.Format(text, args);
                }

                if (args == null || args.Length == 0)
                {
                    return TextPostProcess(text);
                }
                text = string.Format(text, args);
                return TextPostProcess(text);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // Unlike the history overload, this catch returns the format string unformatted.
                return string.IsNullOrEmpty(defaultFormart) ? identity : defaultFormart;
            }
        }

        public void RegisterTextPostProcess(ITextPostProcess textPostProcess)
        {
            // A processor that is already registered, as judged by its Equals, is ignored.
            if (this.textPostProcesses.IndexOf(textPostProcess) >= 0)
            {
                return;
            }

            this.textPostProcesses.Add(textPostProcess);
            // List.Sort is not stable, so processors that share a Priority may change their
            // relative order after each registration.
            this.textPostProcesses.Sort((tpp1, tpp2) =>
            {
                //小的在前
                return Comparer<int>.Default.Compare(tpp1.Priority, tpp2.Priority);
            });
        }
        public void UnregisterTextPostProcess(ITextPostProcess textPostProcess)
        {
            this.textPostProcesses.Remove(textPostProcess);
        }

        public string TextPostProcess(string text)
        {
            // Without processors, the input comes back unchanged, null included.
            if (this.textPostProcesses.Count <= 0)
            {
                return text;
            }

            using(var scope = StringUtility.NewStringBuilderScope())
            {
                // Every processor edits the same StringBuilder in place, so later processors see
                // the edits of earlier ones.
                scope.Sb.Append(text);

                for (int i = 0; i < this.textPostProcesses.Count; i++)
                {
                    this.textPostProcesses[i].Process(scope.Sb);
                }
                return scope.ToStringAndDispose();
            }
        }

        /// <summary>
        /// The factory runs now and again on the first read after the version changes. For example,
        /// an array created at version 3 is rebuilt by the next indexer call once SetLanguage bumps
        /// the version to 4.
        /// </summary>
        public II18nTextArray TakeTextArray(Func<string[]> factory)
        {
            return new I18nTextArray(this, factory);
        }

        public II18nTextDict<TKey> TakeTextDict<TKey>(Func<Dictionary<TKey, string>> factory)
        {
            return new I18nTextDict<TKey>(this, factory);
        }
        /// <summary>
        /// Caches the factory's array together with the version it was built at; every read
        /// compares versions and rebuilds before returning.
        /// </summary>
        private class I18nTextArray : II18nTextArray
        {
            private readonly Func<string[]> factory;
            private readonly I18nManager i18NManager;

            private ulong runtimeVersion;
            public string this[int index]
            {
                get
                {
                    if (this.runtimeVersion != this.i18NManager.runtimeVersion)
                    {
                        this.runtimeVersion = this.i18NManager.runtimeVersion;
                        this.array = this.factory.Invoke();
                    }

                    // An out-of-range index throws, as it would for any array.
                    return this.array[index];
                }
            }

            /// <summary>
            /// 最好不要用这个api做任何写操作 
            /// </summary>
            public string[] RawArray
            {
                // Returns the cached array itself, so writes to it last only until the next
                // rebuild replaces it.
                get
                {
                    if (this.runtimeVersion != this.i18NManager.runtimeVersion)
                    {
                        this.runtimeVersion = this.i18NManager.runtimeVersion;
                        this.array = this.factory.Invoke();
                    }

                    return this.array;
                }
            }

            private string[] array;

            internal I18nTextArray(I18nManager i18NManager, Func<string[]> factory)
            {
                this.factory = factory;
                this.i18NManager = i18NManager;
                this.array = this.factory.Invoke();
                this.runtimeVersion = i18NManager.runtimeVersion;
            }
        }
        /// <summary>
        /// Dictionary counterpart of I18nTextArray, with the same version check; reading a missing
        /// key throws KeyNotFoundException.
        /// </summary>
        private class I18nTextDict<TKey> : II18nTextDict<TKey>
        {
            private readonly Func<Dictionary<TKey, string>> factory;
            private readonly I18nManager i18NManager;

            private ulong runtimeVersion;
            public string this[TKey key]
            {
                get
                {
                    if (this.runtimeVersion != this.i18NManager.runtimeVersion)
                    {
                        this.runtimeVersion = this.i18NManager.runtimeVersion;
                        this.dict = this.factory.Invoke();
                    }

                    return this.dict[key];
                }
            }

            public Dictionary<TKey, string> RawDict
            {
                get
                {
                    if (this.runtimeVersion != this.i18NManager.runtimeVersion)
                    {
                        this.runtimeVersion = this.i18NManager.runtimeVersion;
                        this.dict = this.factory.Invoke();
                    }

                    return this.dict;
                }
            }

            private Dictionary<TKey, string> dict;

            internal I18nTextDict(I18nManager i18NManager, Func<Dictionary<TKey, string>> factory)
            {
                this.factory = factory;
                this.i18NManager = i18NManager;
                this.dict = this.factory.Invoke();
                this.runtimeVersion = i18NManager.runtimeVersion;
            }
        }

        /// <summary>
        /// Uses the current product if there is one, otherwise the Fallback. defaultFont is
        /// returned when neither exists or the chosen one has no font; the Fallback is not asked
        /// when a current product exists.
        /// </summary>
        public Font GetFont(Font defaultFont)
        {
            var l10n = this.l10n ?? this.localizationFactory.Fallback;
            if (l10n != null && l10n.TryGetFont(out var font))
            {
                return font;
            }

            return defaultFont;
        }

        /// <summary>
        /// defaultIsRTL applies only when both the current product and the Fallback are null.
        /// </summary>
        public bool IsRTL(bool defaultIsRTL = false)
        {
            var l10n = this.l10n ?? this.localizationFactory.Fallback;
            if (l10n != null)
            {
                return l10n.IsRTL();
            }

            return defaultIsRTL;
        }

        public bool TryParseInt(string text, out int value)
        {
            var l10n = this.l10n ?? this.localizationFactory.Fallback;
            if(l10n != null && l10n.TryParseInt(text, out value))
            {
                return true;
            }
            // A failed parse always leaves value at 0, whatever the product wrote into it.
            value = 0;
            return false;
        }

        /// <summary>
        /// Only one product is asked: the current one if set, otherwise the Fallback.
        /// </summary>
        public bool TryGetSetting<T>(out T localiztionSetting) where T: class, ILocalizationSetting
        {
            var l10n = this.l10n ?? this.localizationFactory.Fallback;
            if (l10n != null && l10n.TryGetSetting(out localiztionSetting))
            {
                return true;
            }

            localiztionSetting = null;
            return false;
        }

    }
}
