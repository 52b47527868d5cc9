/*
 * Discovers languages in an L10n folder under the project directory and builds ILocalization text
 * tables for them. Init runs three passes over a pooled map keyed by CultureInfo. Ini files named
 * after a culture become that language's settings, seeded from the global language.ini; json files
 * named after a culture are collected as its text files. Languages whose Progress exceeds 0.05 are
 * then published as supported. CreateProduct reads a language's json files into a fresh
 * Localization, unless a registered sub factory for that language takes over, and Keys gathers
 * every loaded non-empty key plus those listed in Keys.json.
 */
using System.IO;
using FrameworkNs.IoC;
using FrameworkNs.UtilitiesNs;
using FrameworkNs.PoolNs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FrameworkNs.SerializtionNs.IniNs;
using FrameworkNs.SerializtionNs.JsonNs;
using UnityEngine;

namespace FrameworkNs.LocalizationNs
{
    [Service(true, typeof(ILocalizationFactory))]
    public partial class LocalizationFactory : ILocalizationFactory
    {
        #region Create Product
        /// <summary>
        /// Per-language record: names come from the CultureInfo, DisplayName starts as the native
        /// name and can be replaced by a LanguageDisplay ini section, and Progress stays 1 unless
        /// such a section sets it.
        /// </summary>
        private class LanguageInfo : ILanguageInfo
        {
            private Language language;
            private string shortName;
            private string englishName;
            private string nativeName;
            private string displayName;
            /// <summary>
            /// Paths of the json text files found for this culture, in discovery order;
            /// CreateProduct loads them in this order.
            /// </summary>
            private List<string> files;
            public IniFile IniFile { get; set; }
            public List<string> Files => files;
            public Language Language => language;
            public string ShortName => shortName;
            public string EnglishName => englishName;
            public string NativeName => nativeName;
            public string DisplayName
            {
                get => displayName;
                set => displayName = value;
            }
            private float progress = 1;
            public float Progress
            {
                get => progress;
                set => progress = value;
            }
            public LanguageInfo(CultureInfo cultureInfo) : this(new Language(cultureInfo.Name), cultureInfo)
            {
            }

            public LanguageInfo(Language language, CultureInfo cultureInfo)
            {
                this.language = language;
                shortName = language.Name;
                englishName = cultureInfo.EnglishName;
                nativeName = cultureInfo.NativeName;
                displayName = cultureInfo.NativeName;
                files = new List<string>(0);
            }

        }
        /// <summary>
        /// Read by Localization.IsRTL from the ini section named after this type, LanguageSetting.
        /// </summary>
        [Serializable]
        private class LanguageSetting : ILocalizationSetting
        {
            public bool IsRTL;
        }
        /// <summary>
        /// Filled from a LanguageDisplay ini section; Progress starts at 1 before the section is
        /// applied, and during Init a value of 0.05 or less keeps the language out of the supported
        /// list.
        /// </summary>
        [Serializable]
        public class LanguageDisplay
        {
            public string DisplayName;
            public float Progress = 1;
        }
        /// <summary>
        /// Text table for one language plus settings parsed lazily from its IniFile; CreateProduct
        /// creates it and calls Init before filling TextDict.
        /// </summary>
        private class Localization : ILocalization
        {
            private LanguageInfo languageInfo;
            private Dictionary<Type, ILocalizationSetting> localizationSettings = new Dictionary<Type, ILocalizationSetting>(0);
            private Dictionary<string, string> textDict = new Dictionary<string, string>();

            public Dictionary<string, string> TextDict => textDict;

            public void Init(LanguageInfo languageInfo)
            {
                this.languageInfo = languageInfo;
            }

            /// <summary>
            /// Never supplies a font; it always reports none.
            /// </summary>
            public bool TryGetFont(out Font font)
            {
                font = null;
                return false;
            }
            public bool IsRTL()
            {
                return TryGetSetting(out LanguageSetting languageSetting) && languageSetting.IsRTL;
            }

            /// <summary>
            /// On a miss the caller's value is left as passed and false is returned.
            /// </summary>
            public bool TryGetText(string key, ref string value)
            {
                if (!textDict.TryGetValueSafe(key, out string val)) return false;
                value = val;
                return true;
            }
            public bool TryGetSetting<T>(out T localizationSetting) where T : class, ILocalizationSetting
            {
                var     type = typeof(T);
                // Settings are cached per requested type, including a null entry when the section
                // is missing, so the IniFile is consulted at most once per type.
                if (localizationSettings != null && localizationSettings.TryGetValue(type, out var setting))
                {
                    // A cached null, stored when the section was absent or FromIni returned null,
                    // fails this test and yields false without re-reading the ini.
                    if (setting is T t)
                    {
                        localizationSetting = t;
                        return true;
                    }
                    else
                    {
                        localizationSetting = default;
                        return false;
                    }
                }
                else
                {
                    // The section name is the simple type name: TryGetSetting<LanguageSetting>
                    // reads the section LanguageSetting.
                    var typeName = type.Name;
                    if (localizationSettings == null) localizationSettings = new Dictionary<Type, ILocalizationSetting>();
                    // languageInfo.IniFile must be set; PostProcessLanguageInfos guarantees this
                    // for every language that CreateProduct can reach.
                    if (languageInfo.IniFile.TryGetSection(typeName, out IniSection section))
                    {
                        localizationSetting  = IniUtil.FromIni<T>(section);
                        localizationSettings[type] = localizationSetting;
                        return localizationSetting != null;
                    }
                    else
                    {
                        localizationSettings[type] = null;
                        localizationSetting = default;
                        return false;
                    }
                }
            }
        }
        #endregion
        #region Factory

        /// <summary>
        /// Folder name that Init joins to PathUtil.CurrentProjectDirectoy() and scans, subfolders
        /// included.
        /// </summary>
        private const string      languageFolder             = "L10n";
        /// <summary>
        /// language.ini holds shared settings; it is skipped by the per-culture ini scan and is
        /// passed into every culture's IniFile.
        /// </summary>
        private const string      globalLanguageSettingFileName = "language";
        private const string      settingEx                     = ".ini";
        private const string      globalLanguageSettingFile     = globalLanguageSettingFileName + settingEx;
        private       ILogger     logger                         => Debug.unityLogger;
        private       Language    systemLanguage;
        private       IniFile     globalLanguageSettingIni;
        private       LanguageSetting     globalLanguageSetting;
        /// <summary>
        /// Union of keys listed in Keys.json files and every key with a non-empty text loaded by
        /// CreateProduct or TryCreateProduct; only Init clears it.
        /// </summary>
        private       HashSet<string> keys = new HashSet<string>();
        public        HashSet<string> Keys => keys;
        /// <summary>
        /// The default fallback accepts any key and leaves the caller's value as it was, because
        /// its TryGetText returns true without assigning.
        /// </summary>
        private       ILocalization fallback = new FallBackLocalization();
        public ILocalization Fallback => fallback;

        private class FallBackLocalization : ILocalization
        {
            public bool TryGetText(string key, ref string value)
            {
                return true;
            }
        }

        /// <summary>
        /// Public list mixing file-based language infos and sub factory infos;
        /// internalSupportedLanguageInfos indexes only the file-based ones by Language.
        /// </summary>
        private List<ILanguageInfo> supportedLanguages = new List<ILanguageInfo>();

        public IReadOnlyList<ILanguageInfo> SupportedLanguageInfos => supportedLanguages;

        private Dictionary<Language, LanguageInfo> internalSupportedLanguageInfos = new Dictionary<Language, LanguageInfo>();

        internal LocalizationFactory()
        {
        }

        public void Init()
        {
            // Everything is cleared, registered sub factories included, so RegisterSubFactory has
            // to be called after Init or its registration is lost.
            supportedLanguages.Clear();
            internalSupportedLanguageInfos.Clear();
            subLocalizationFactories.Clear();
            keys.Clear();
            globalLanguageSetting = new LanguageSetting();
            var foler = Path.Combine(PathUtil.CurrentProjectDirectoy(), languageFolder);
            // Without the folder no language is discovered and the lists stay empty.
            if (!Directory.Exists(foler))
            {
                return;
            }
            // Both passes share this pooled dictionary, so a culture found through both an ini
            // file and json files ends up as a single LanguageInfo; the scope returns the
            // dictionary when Init exits.
            using var scope = CollectionPool.GetCollectionScope<Dictionary<CultureInfo, LanguageInfo>>();
            InitAllLanguageSettings(foler, scope.Collection);
            InitAllLanguageFiles(foler, scope.Collection);
            PostProcessLanguageInfos(scope.Collection);
        }

        private void InitAllLanguageFiles(string folder, Dictionary<CultureInfo, LanguageInfo> languageInfos)
        {
            // Json files named Keys, in exact case, are key lists. Any other json file whose name
            // is a culture name adds to that culture's Files, so ui/de-DE.json and
            // items/de-DE.json both attach to de-DE. Names that GetCultureInfo rejects are
            // skipped.
            var files = Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                var                    name = Path.GetFileNameWithoutExtension(file);
                if (name == "Keys")
                {
                    ReadKeys(file);
                    continue;
                }
                CultureInfo                info = null;
                try
                {
                    info = CultureInfo.GetCultureInfo(name);
                }
                catch
                {
                    //ignore
                }

                if (info == null) continue;
                if (!languageInfos.TryGetValue(info, out var languageInfo))
                {
                    languageInfo         = new LanguageInfo(info);
                    languageInfos[info] = languageInfo;
                }
                languageInfo.Files.Add(file);
            }

        }

        private void InitAllLanguageSettings(string folder, Dictionary<CultureInfo, LanguageInfo> languageInfos)
        {
            // The global ini is loaded first because each per-culture IniFile is given it before
            // loading its own file.
            ReadGlobalLanuageSetting(folder);
            string[]                                files                = Directory.GetFiles(folder, "*.ini", SearchOption.AllDirectories);
            using var scope = CollectionPool.GetCollectionScope<Dictionary<CultureInfo, IniFile>>();
            foreach (var file in files)
            {
                var                    name = Path.GetFileNameWithoutExtension(file);
                if (name == globalLanguageSettingFileName) continue;
                CultureInfo                info = null;
                try
                {
                    info = CultureInfo.GetCultureInfo(name);
                }
                catch
                {
                    //ignore
                }

                if (info == null) continue;
                try
                {
                    if (!scope.Collection.TryGetValue(info, out var iniFile))
                    {
                        iniFile = new IniFile();
                        // A culture's IniFile is created once, given globalLanguageSettingIni
                        // through Read, and then loads each ini file of that culture in
                        // enumeration order, so several files for one culture merge into it.
                        iniFile.Clear();
                        iniFile.Read(globalLanguageSettingIni);
                        scope.Collection[info] = iniFile;
                    }
                    iniFile.Load(file, false);
                }
                catch (Exception e)
                {
                    // A failing file is logged and the remaining files are still read.
                    logger?.LogException(e);
                }
            }

            foreach (var (info, iniFile) in scope.Collection)
            {
                if (!languageInfos.TryGetValue(info, out var languageInfo))
                {
                    // A culture with settings but no json files still gets a LanguageInfo, with an
                    // empty Files list.
                    languageInfo         = new LanguageInfo(info);
                    languageInfos[info] = languageInfo;
                }

                languageInfo.IniFile = iniFile;
                if (iniFile.TryGetSection("LanguageDisplay", out IniSection section))
                {
                    LanguageDisplay languageDisplay = new LanguageDisplay();
                    IniUtil.FromIniOverride(section, languageDisplay);
                    // An empty DisplayName keeps the native name.
                    if (!string.IsNullOrEmpty(languageDisplay.DisplayName))
                    {
                        languageInfo.DisplayName = languageDisplay.DisplayName;
                    }
                    languageInfo.Progress = languageDisplay.Progress;
                }
            }
        }

        private void PostProcessLanguageInfos(Dictionary<CultureInfo, LanguageInfo> languageInfos)
        {
            foreach (var (_,languageInfo) in languageInfos)
            {
                // Low-progress languages are dropped: 0.05 is excluded, 0.06 is kept.
                if(languageInfo.Progress <= 0.05f)continue;
                // Guarantees a non-null IniFile, falling back to the global ini or an empty one,
                // which Localization.TryGetSetting depends on.
                languageInfo.IniFile ??= globalLanguageSettingIni ?? new IniFile();
                // A second LanguageInfo for the same Language replaces the first in
                // supportedLanguages instead of listing it twice.
                if (internalSupportedLanguageInfos.TryGetValue(languageInfo.Language, out var oldInfo))
                {
                    if(oldInfo == languageInfo) continue;
                    supportedLanguages.Remove(oldInfo);
                }
                supportedLanguages.Add(languageInfo);
                internalSupportedLanguageInfos[languageInfo.Language] = languageInfo;
            }

            SortLanguageFile();
        }


        /// <summary>
        /// Replaces the object returned by Fallback; null is stored as given.
        /// </summary>
        public void SetFallback(ILocalization localization)
        {
            fallback = localization;
        }
        
        private Dictionary<Language, ISubLocalizationFactory> subLocalizationFactories = new Dictionary<Language, ISubLocalizationFactory>();
        
        /// <summary>
        /// Null factories and factories without Info are ignored, and registering the same instance
        /// twice does nothing. A different factory for the same Language replaces the previous
        /// one's Info in supportedLanguages.
        /// </summary>
        public void RegisterSubFactory(ISubLocalizationFactory subLocalizationFactory)
        {
            if (subLocalizationFactory == null || subLocalizationFactory.Info == null) return;
            if (subLocalizationFactories.TryGetValue(subLocalizationFactory.Info.Language, out var factory))
            {
                if (factory == subLocalizationFactory) return;
                supportedLanguages.Remove(factory.Info);
            }

            supportedLanguages.Add(subLocalizationFactory.Info);
            subLocalizationFactories[subLocalizationFactory.Info.Language] = subLocalizationFactory;
        }

        /// <summary>
        /// Removes the factory's Info from the list and the registration for its Language, so
        /// CreateProduct goes back to the file-based data for that language.
        /// </summary>
        public void UnregisterSubFactory(ISubLocalizationFactory subLocalizationFactory)
        {
            if (subLocalizationFactory == null || subLocalizationFactory.Info == null) return;
            supportedLanguages.Remove(subLocalizationFactory.Info);
            subLocalizationFactories.Remove(subLocalizationFactory.Info.Language);
        }

        private void ReadGlobalLanuageSetting(string folder)
        {
            var globalLanguageSettingFile = Path.Combine(folder, LocalizationFactory.globalLanguageSettingFile);
            // A missing file leaves globalLanguageSettingIni unchanged.
            if (!File.Exists(globalLanguageSettingFile)) return;
            globalLanguageSettingIni      = new IniFile();
            globalLanguageSettingIni.Load(globalLanguageSettingFile, false);
            // Only the LanguageSetting section is copied onto globalLanguageSetting.
            if (globalLanguageSettingIni.TryGetSection("LanguageSetting", out IniSection sec))
                IniUtil.FromIniOverride(sec, globalLanguageSetting);
        }

        private void ReadKeys(string file)
        {
            try
            {
                var content = File.ReadAllText(file);
                if(string.IsNullOrEmpty(content))return;
                // Keys.json is read as a JSON array of strings; null or empty entries are skipped,
                // and any read or parse error is logged instead of thrown.
                var fileKeys = JsonUtil.FromJson<List<string>>(content);
                if (fileKeys != null)
                {
                    for (int i = 0; i < fileKeys.Count; i++)
                    {
                        if(string.IsNullOrEmpty(fileKeys[i]))continue;
                        keys.Add(fileKeys[i]);
                    }
                }
            }
            catch (Exception e)
            {
                logger?.LogException(e);
            }
        }

        public ILocalization CreateProduct(Language language)
        {
            //sub
            if (subLocalizationFactories.TryGetValue(language, out var factory))
            {
                // A registered sub factory takes priority over the files for its language.
                return factory.CreateProduct();
            }
            // Unknown languages yield null.
            if (!internalSupportedLanguageInfos.TryGetValue(language, out var info)) return default;
            Localization localization = new Localization();
            localization.Init(info);
            var dictionary = localization.TextDict;
            // Files are re-read on every call into a fresh Localization. Later files overwrite
            // earlier ones for the same key, but empty values are skipped so they never erase
            // text: a.json with Hi as Hello, followed by b.json with Hi empty, leaves Hi as Hello.
            foreach (var file in info.Files)
            {
                try
                {
                    if(!File.Exists(file))continue;
                    var texts      = JsonUtil.FromJson<Dictionary<string, string>>(File.ReadAllText(file, Encoding.UTF8));
                    foreach (var (key, value) in texts)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            dictionary[key] = value;
                            keys.Add(key);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A bad file is logged and the remaining files still load.
                    logger?.LogException(e);
                }
            }
            return localization;
        }

        /// <summary>
        /// Loads one language file from any path. Its name must be a culture name, an ini file
        /// beside it with the same name supplies settings, and the texts go into the caller's
        /// dictionary. The resulting LanguageInfo is not added to the supported lists, and its
        /// Progress is not checked.
        /// </summary>
        public bool TryCreateProduct(string filePath, out ILanguageInfo languageInfo, Dictionary<string, string> dictionary)
        {
            languageInfo = default;
            if(!File.Exists(filePath))return false;
            var name = Path.GetFileNameWithoutExtension(filePath);
            CultureInfo                cultureInfo = null;
            try
            {
                cultureInfo = CultureInfo.GetCultureInfo(name);
            }
            catch
            {
            }

            if (cultureInfo == null) return false;
            IniFile iniFile = null;
            try
            {
                var setPath = Path.ChangeExtension(filePath, settingEx);
                // Without that ini file, IniFile stays null on the returned info.
                if (File.Exists(setPath))
                {
                    iniFile = new IniFile();
                    iniFile.Clear();
                    iniFile.Read(globalLanguageSettingIni);
                    iniFile.Load(setPath, false);
                }
            }
            catch (Exception e)
            {
                logger?.LogException(e);
            }
            var info = new LanguageInfo(cultureInfo);
            info.IniFile    = iniFile;
            if (iniFile != null && iniFile.TryGetSection("LanguageDisplay", out IniSection section))
            {
                var                      languageDisplay = new LanguageDisplay();
                IniUtil.FromIniOverride(section, languageDisplay);
                if (!string.IsNullOrEmpty(languageDisplay.DisplayName))
                {
                    info.DisplayName = languageDisplay.DisplayName;
                }

                info.Progress = languageDisplay.Progress;
            }
            languageInfo = info;
            try
            {
                var texts      = JsonUtil.FromJson<Dictionary<string, string>>(File.ReadAllText(filePath, Encoding.UTF8));
                foreach (var (key, value) in texts)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        dictionary[key] = value;
                        keys.Add(key);
                    }
                }
            }
            catch (Exception e)
            {
                // JSON errors are logged but the method still returns true with languageInfo set,
                // so a true result does not mean any text was loaded.
                logger?.LogException(e);
                return true;
            }

            return true;
        }
        #endregion
    }
}
