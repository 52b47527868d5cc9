/*
 * Checks I18nManager against a small L10n folder written into TempDir, which is the working
 * directory during each test; Dispose restores it and the system language. StartWithL10n writes
 * the tables, per-language ini files and a shared language.ini, starts the framework and calls
 * Init. The tests then cover supported languages, start-language choice, SetLanguage with merged
 * tables, text fallbacks and post-processing, cached text arrays and dicts, per-language settings,
 * tables from code, the default factory and UI text components that follow language changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FrameworkNs;
using FrameworkNs.IoC;
using FrameworkNs.LocalizationNs;
using FrameworkNs.UINs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Framework.Tests
{
    public class LocalizationTests : TestBase
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the directory from
        /// before the switch to TempDir.
        /// </summary>
        private readonly string oldDirectory = Environment.CurrentDirectory;

        public LocalizationTests()
        {
            // The files are written under TempDir while the framework gets no folder path, so the
            // tests rely on TempDir being current.
            Environment.CurrentDirectory = TempDir;
        }

        public override void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            // Puts back the system language, which one test sets to Korean.
            Application.systemLanguage = SystemLanguage.English;
            base.Dispose();
        }

        private static I18nManager I18n => FrameworkNs.Framework.I18nMgr;

        private void Write(string path, string text)
        {
            // Missing folders, such as ui, are created before the write.
            path = Path.Combine(TempDir, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// en (display name only), zh-Hans (two tables), ar (own settings), de (no ini), fr (too little progress), shared language.ini, Keys.json.
        /// </summary>
        private I18nManager StartWithL10n(string systemLanguage = "en")
        {
            Write("L10n/language.ini", "[LanguageSetting]\nIsRTL=false\n[Glyphs]\nSize=10");
            Write("L10n/en.json", "{\"hello\":\"Hello\",\"count\":\"N={0}\"}");
            Write("L10n/en.ini", "[LanguageDisplay]\nDisplayName=English");
            Write("L10n/zh-Hans.json", "{\"hello\":\"你好\"}");
            Write("L10n/ui/zh-Hans.json", "{\"count\":\"数={0}\"}");
            Write("L10n/zh-Hans.ini", "[LanguageDisplay]\nProgress=0.8");
            Write("L10n/ar.json", "{\"hello\":\"مرحبا\"}");
            Write("L10n/ar.ini", "[LanguageDisplay]\nProgress=0.5\n[LanguageSetting]\nIsRTL=true\n[Glyphs]\nSize=14");
            Write("L10n/de.json", "{\"hello\":\"Hallo\"}");
            Write("L10n/fr.json", "{\"hello\":\"Bonjour\"}");
            Write("L10n/fr.ini", "[LanguageDisplay]\nProgress=0.05");
            // Keys.json includes "extra", which no table has a text for.
            Write("L10n/Keys.json", "[\"hello\",\"extra\"]");
            StartFramework();
            I18n.Init(new Language(systemLanguage));
            return I18n;
        }

        [Fact]
        public void InitListsLanguagesFromTheL10nFolder()
        {
            var i18n = StartWithL10n();

            // de is listed with no ini file, fr is left out, and the list is sorted by short name.
            Assert.Equal(new[] { "ar", "de", "en", "zh-Hans" }, i18n.SupportedLanguageInfos.Select(i => i.ShortName));
            var en = i18n.SupportedLanguageInfos[2];
            // English has a display name from its ini and no Progress entry, which reads as 1.
            Assert.Equal(("English", "English", 1f), (en.DisplayName, en.EnglishName, en.Progress));
            var zh = i18n.SupportedLanguageInfos[3];
            // zh-Hans has no DisplayName, so its native name is shown; Progress 0.8 comes from its
            // ini.
            Assert.Equal((zh.NativeName, 0.8f), (zh.DisplayName, zh.Progress));
            Assert.Equal(new[] { "extra", "hello" }, i18n.LocalizationFactory.Keys.OrderBy(k => k));
        }

        [Fact]
        public void StartLanguageWalksParentCulturesThenTheSystemLanguageThenTheDefaults()
        {
            // zh-CN has no table of its own; the expected zh-Hans shows its parent culture is
            // tried next.
            var i18n = StartWithL10n("zh-CN");

            Assert.Equal(new Language("zh-Hans"), i18n.GetAvailableLanguage());
            // Matching ignores case: AR finds ar.
            Assert.True(i18n.IsSupportedLanguage(new Language("AR")));
            Assert.False(i18n.IsSupportedLanguage(new Language("fr")));
            Assert.False(i18n.IsSupportedLanguage(Language.Undefined));

            // Neither es-MX nor es has a table, so en is chosen, and en stays the result with the
            // system language set to Korean or with a name that is no culture.
            i18n.Init(new Language("es-MX"));
            Assert.Equal(new Language("en"), i18n.GetAvailableLanguage());
            Application.systemLanguage = SystemLanguage.Korean;
            Assert.Equal(new Language("en"), i18n.GetAvailableLanguage());
            i18n.Init(new Language("not a culture"));
            Assert.Equal(new Language("en"), i18n.GetAvailableLanguage());

            // SChinese maps to the supported zh-Hans; Japanese has no table here.
            Assert.True(i18n.TryGetSupportedSystemLanguage(DefineLanguage.SChinese, out var zh));
            Assert.Equal("zh-Hans", zh.Name);
            Assert.False(i18n.TryGetSupportedSystemLanguage(DefineLanguage.Japanese, out _));
            Assert.Equal(DefineLanguage.TChinese, new Language("zh-TW").ToDefineLanguage());
            Assert.Equal(DefineLanguage.English, new Language("not a culture").ToDefineLanguage());
            Assert.Equal(new Language("ko"), LanguageUtility.GetDefineLanguage(DefineLanguage.Korean));
        }

        [Fact]
        public void SetLanguageBuildsTheMergedTableAndRaisesOneChange()
        {
            var i18n = StartWithL10n();
            var changes = new List<string>();
            i18n.OnLanguageChanged += language => changes.Add(language.Name);
            var version = i18n.RuntimeVersion;

            // No table is loaded before SetLanguage, so IsValid is false.
            Assert.False(i18n.IsValid);
            i18n.SetLanguage(new Language("zh-Hans"));
            // Setting the same language again raises no second change and does not bump
            // RuntimeVersion.
            i18n.SetLanguage(new Language("zh-Hans"));

            Assert.True(i18n.IsValid);
            Assert.Equal(new[] { "zh-Hans" }, changes);
            Assert.Equal(version + 1, i18n.RuntimeVersion);
            // hello comes from zh-Hans.json and count from ui/zh-Hans.json, merged into one table.
            Assert.Equal(("你好", "数=1"), (i18n.GetText("hello"), i18n.GetFormartText("count", null, 1)));
            // count is not in Keys.json, so the key set grows with the loaded table.
            Assert.Contains("count", i18n.LocalizationFactory.Keys);
        }

        [Fact]
        public void TextFallsBackToTheDefaultThenTheKeyAndFollowsOldKeyNames()
        {
            var i18n = StartWithL10n();
            // Before any language is set, the given default is returned.
            Assert.Equal("Hi", i18n.GetText("hello", "Hi"));
            i18n.SetLanguage(new Language("en"));

            // Found text beats the default; a missing key gives the default, or the key itself
            // when none is given.
            Assert.Equal(("Hello", "Hi", "missing"), (i18n.GetText("hello", "Hi"), i18n.GetText("missing", "Hi"), i18n.GetText("missing")));
            Assert.Equal(("N=5", "M=5"), (i18n.GetFormartText("count", "X{0}", 5), i18n.GetFormartText("missing", "M={0}", 5)));
            // A history is tried newest first: "greeting" is missing, so the older "hello"
            // supplies the text.
            Assert.Equal("Hello", i18n.GetText(new StringUsageHistory("hello", "greeting")));
            // When no name in the history is found, the newest name is returned as the text.
            Assert.Equal("greeting", i18n.GetText(new StringUsageHistory("hi", "greeting")));
            Assert.Equal("N=5", i18n.GetFormartText(new StringUsageHistory("count", "number"), null, 5));
            Assert.Equal("D=5", i18n.GetFormartText(new StringUsageHistory("a", "b"), "D={0}", 5));
        }

        [Fact]
        public void PostProcessesRunByPriorityOnFoundTextsOnly()
        {
            var i18n = StartWithL10n();
            i18n.SetLanguage(new Language("en"));
            // upper has priority 2 and mark priority 1.
            var upper = new PostProcess(2, sb => sb.Replace(sb.ToString(), sb.ToString().ToUpperInvariant()));
            var mark = new PostProcess(1, sb => sb.Append('x'));
            i18n.RegisterTextPostProcess(upper);
            i18n.RegisterTextPostProcess(mark);
            // Registering mark again adds nothing: only one x shows in the results.
            i18n.RegisterTextPostProcess(mark);

            // HELLOX means mark ran before upper, since the x would otherwise stay lowercase;
            // lower priority values run first.
            Assert.Equal(("HELLOX", "N=5X", "HELLOX"), (i18n.GetText("hello"), i18n.GetFormartText("count", null, 5), i18n.GetFormartText("hello", null)));
            // A missing key, returned as itself, is not post-processed.
            Assert.Equal("missing", i18n.GetText("missing"));
            i18n.UnregisterTextPostProcess(upper);
            Assert.Equal("Hellox", i18n.GetText("hello"));
        }

        [Fact]
        public void TextArraysAndDictsAreRebuiltAfterALanguageChange()
        {
            var i18n = StartWithL10n();
            i18n.SetLanguage(new Language("en"));
            var calls = 0;
            // The builder runs now and again after each language change; calls counts the runs.
            var array = i18n.TakeTextArray(() =>
            {
                calls++;
                return new[] { i18n.GetText("hello") };
            });
            var dict = i18n.TakeTextDict(() => new Dictionary<int, string> { [1] = i18n.GetText("hello") });

            Assert.Equal(("Hello", "Hello"), (array[0], dict[1]));
            i18n.SetLanguage(new Language("zh-Hans"));
            // Raw storage already holds the new text right after SetLanguage, and the builder has
            // run twice in all.
            Assert.Equal(("你好", "你好"), (array.RawArray[0], dict.RawDict[1]));
            Assert.Equal(("你好", 2), (array[0], calls));
        }

        [Fact]
        public void SettingsComeFromTheLanguageIniOverTheSharedOne()
        {
            var i18n = StartWithL10n();
            var font = new Font();
            i18n.SetLanguage(new Language("ar"));

            // ar.ini sets IsRTL and a Glyphs Size of 14, overriding the shared language.ini.
            Assert.True(i18n.IsRTL());
            Assert.True(i18n.TryGetSetting(out Glyphs glyphs));
            Assert.Equal(14, glyphs.Size);
            // No ini names a font, so the given font comes back unchanged.
            Assert.Same(font, i18n.GetFont(font));
            Assert.True(i18n.TryParseInt("42", out var number));
            Assert.Equal(42, number);
            // A setting type with no matching section is not found.
            Assert.False(i18n.TryGetSetting(out NoSuchSetting _));

            i18n.SetLanguage(new Language("de"));
            // de has no ini, so RTL is off and Glyphs takes the shared Size 10.
            Assert.False(i18n.IsRTL());
            Assert.True(i18n.TryGetSetting(out glyphs));
            Assert.Equal(10, glyphs.Size);
        }

        [Fact]
        public void LanguagesFromCodeAndTheFallback()
        {
            var i18n = StartWithL10n();
            var factory = (LocalizationFactory)i18n.LocalizationFactory;
            var fallback = new Table();
            fallback.Texts["bye"] = "Bye {0}";
            factory.SetFallback(fallback);
            // The fallback table answers before any language is set; keys it lacks come back as
            // themselves.
            Assert.Equal(("From fallback", "other"), (i18n.GetText("hello"), i18n.GetText("other")));
            i18n.SetLanguage(new Language("de"));
            // de has no "bye", so the fallback supplies it both as raw text and as a format.
            Assert.Equal(("Bye {0}", "Bye 2"), (i18n.GetText(new StringUsageHistory("bye")), i18n.GetFormartText(new StringUsageHistory("bye"), null, 2)));

            Write("mods/ja.json", "{\"hello\":\"こんにちは\"}");
            Write("mods/ja.ini", "[LanguageDisplay]\nDisplayName=Nihongo\nProgress=1");
            var table = new Table();
            // The JSON and its neighbouring ini give both the info and the texts; a path with no
            // file gives false.
            Assert.True(factory.TryCreateProduct(Path.Combine(TempDir, "mods/ja.json"), out var info, table.Texts));
            Assert.False(factory.TryCreateProduct(Path.Combine(TempDir, "mods/ko.json"), out _, table.Texts));
            Assert.Equal(("ja", "Nihongo"), (info.ShortName, info.DisplayName));
            var sub = new SubFactory { Info = info, Table = table };
            // A registered sub-factory adds its language to the supported set until it is
            // unregistered.
            factory.RegisterSubFactory(sub);
            Assert.True(i18n.IsSupportedLanguage(new Language("ja")));
            i18n.SetLanguage(new Language("ja"));
            Assert.Equal("こんにちは", i18n.GetText("hello"));

            factory.UnregisterSubFactory(sub);
            Assert.False(i18n.IsSupportedLanguage(new Language("ja")));
        }

        [Fact]
        public void DefaultFactoryServesOneLanguageWithoutFiles()
        {
            StartFramework(builder => builder.Register<DefaultLocalizationFactory>().AsService<ILocalizationFactory>().AsSingleton());
            I18n.Init(new Language("en"));

            var language = I18n.GetAvailableLanguage();
            I18n.SetLanguage(language);

            // Although en was requested, the default factory's only language is zh-Hans, and it
            // has no texts: lookups return the key, or the default when one is given.
            Assert.Equal("zh-Hans", language.Name);
            Assert.Equal(("hello", "Hi"), (I18n.GetText("hello"), I18n.GetText("hello", "Hi")));
        }

        [Fact]
        public void TextComponentsShowTheirTextOnEnableAndOnEveryLanguageChange()
        {
            var i18n = StartWithL10n();
            i18n.SetLanguage(new Language("en"));

            // Components are added to inactive objects, so no text is shown until the objects are
            // activated.
            var tmpText = Inactive<TmpText>("hello");
            var tmp = tmpText.gameObject.AddComponent<LocalizationText_TMP>();
            var uguiText = Inactive<Text>("Authored");
            var ugui = uguiText.gameObject.AddComponent<LocalizationText_UGUI>();
            // "missing" has no text and no default, so the authored text stays.
            ugui.SetKey("missing", null);
            var groupTexts = new[] { Inactive<TmpText>(""), Inactive<TmpText>(""), Inactive<TmpText>("") };
            var tmpGroup = groupTexts[0].gameObject.AddComponent<LocalizationTextGroup_TMP>();
            tmpGroup.TextElements.Add(new LocalizationTextGroup_TMP.TextElement { Text = groupTexts[1], Key = "hello" });
            // The TMP group has two element lists: one by key alone, one with a default for a
            // missing key.
            tmpGroup.Elements.Add(new LocalizationTextGroup_TMP.Element { Text = groupTexts[2], Key = "missing", DefaultValue = "Default" });
            var uguiGroup = uguiText.gameObject.AddComponent<LocalizationTextGroup_UGUI>();
            var groupUguiText = Inactive<Text>("");
            uguiGroup.textElements.Add(new LocalizationTextGroup_UGUI.TextElement { Text = groupUguiText, Key = "hello" });
            // Activation runs the first refresh; groupUguiText's own object is never activated,
            // yet its group still sets its text on the language change.
            foreach (var text in new Graphic[] { tmpText, uguiText, groupTexts[0] })
            {
                text.gameObject.SetActive(true);
            }

            Assert.Equal(("Hello", "Authored", "Hello", "Default"), (tmpText.text, uguiText.text, groupTexts[1].text, groupTexts[2].text));
            i18n.SetLanguage(new Language("zh-Hans"));
            Assert.Equal(("你好", "你好", "你好"), (tmpText.text, groupTexts[1].text, groupUguiText.text));

            tmp.SetKey("count", null);
            // LanguageChanged refreshes at once; with null arguments the raw text is shown,
            // placeholder included.
            tmp.LanguageChanged();
            Assert.Equal("数={0}", tmpText.text);
            var collected = new List<(string, string)>();
            ((ICollectLocalizationTextElement)ugui).CollectTextElement((key, value) => collected.Add((key, value)));
            Assert.Equal(new[] { ("missing", "Authored") }, collected);

            // An inactive component is not refreshed: its text stays Chinese while the active
            // group switches back.
            tmpText.gameObject.SetActive(false);
            i18n.SetLanguage(new Language("en"));
            Assert.Equal(("数={0}", "Hello"), (tmpText.text, groupTexts[1].text));
        }

        /// <summary>
        /// Deactivates the object before adding the component, so OnEnable waits until the test
        /// activates it; sets the start text for UGUI and TMP types.
        /// </summary>
        private static T Inactive<T>(string text) where T : Graphic
        {
            var gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            var component = gameObject.AddComponent<T>();
            if (component is Text ugui)
            {
                ugui.text = text;
            }
            else if (component is TMP_Text tmp)
            {
                tmp.text = text;
            }

            return component;
        }

        /// <summary>
        /// TMP_Text is abstract, so a concrete subclass is needed to add it.
        /// </summary>
        private class TmpText : TMP_Text
        {
        }

        public class Glyphs : ILocalizationSetting
        {
            /// <summary>
            /// Filled from the [Glyphs] section's Size entry.
            /// </summary>
            public int Size;
        }

        public class NoSuchSetting : ILocalizationSetting
        {
        }

        private class PostProcess : ITextPostProcess
        {
            private readonly Action<StringBuilder> process;

            public PostProcess(int priority, Action<StringBuilder> process)
            {
                Priority = priority;
                this.process = process;
            }

            public int Priority { get; }

            public void Process(StringBuilder stringBuilder) => process(stringBuilder);
        }

        /// <summary>
        /// In-memory table; "hello" is present from the start, which the fallback checks rely on.
        /// </summary>
        private class Table : ILocalization
        {
            public readonly Dictionary<string, string> Texts = new Dictionary<string, string> { ["hello"] = "From fallback" };

            /// <summary>
            /// An absent key returns false and leaves value as it was.
            /// </summary>
            public bool TryGetText(string key, ref string value)
            {
                if (!Texts.TryGetValue(key, out var text))
                {
                    return false;
                }

                value = text;
                return true;
            }
        }

        /// <summary>
        /// Gives the manager a ready language info and table without reading any files.
        /// </summary>
        private class SubFactory : ISubLocalizationFactory
        {
            public ILanguageInfo Info { get; set; }
            public Table Table { get; set; }

            public ILocalization CreateProduct() => Table;
        }
    }
}
