using System;
using System.Collections.Generic;
using System.IO;
using FrameworkNs.ChannelNs;
using FrameworkNs.ConfigNs;
using FrameworkNs.EventNs;
using FrameworkNs.IoC;
using FrameworkNs.LogNs;
using FrameworkNs.SettingNs;
using FrameworkNs.UtilitiesNs;
using UnityEngine;
using Xunit;
using LogType = FrameworkNs.LogNs.LogType;

namespace Framework.Tests
{
    public class ServiceTests : TestBase, IEventListener, IEventSender
    {
        [Fact]
        public void ConfigMgrTakesEveryConfigTheRegisteredLoaderHandsOver()
        {
            StartFramework();
            // With no loader registered, InitAsync still completes and no config is stored.
            RunCoroutine(FrameworkNs.Framework.ConfigMgr.InitAsync());
            Assert.Null(FrameworkNs.Framework.ConfigMgr.GetConfig<ItemConfig>());

            StartFramework(builder => builder.Register<GameConfigLoader>().AsService<IConfigLoader>().AsSingleton());
            var log = CaptureLog(() => RunCoroutine(FrameworkNs.Framework.ConfigMgr.InitAsync()));

            // The throwing OnLoad is logged, yet BrokenConfig is still stored and ItemConfig still
            // loads.
            Assert.True(FrameworkNs.Framework.ConfigMgr.GetConfig<ItemConfig>().Loaded);
            Assert.NotNull(FrameworkNs.Framework.ConfigMgr.GetConfig<BrokenConfig>());
            Assert.Contains("bad config", log);
        }

        [Fact]
        public void DistributeChannelSetsUpTheFactorysChannel()
        {
            StartFramework();
            var channel = FrameworkNs.Framework.DistributeChannel;
            IChannel current = null;
            // Reading Current before InitAsync logs and returns null.
            Assert.Contains("请初始化渠道", CaptureLog(() => current = channel.Current));
            Assert.Null(current);
            Assert.False(channel.IsSetup);

            RunCoroutine(channel.InitAsync());

            Assert.True(channel.IsSetup);
            current = channel.Current;
            // With the default setup InitAsync picks FallbackChannel, whose features all report
            // unsupported.
            Assert.IsType<FallbackChannel>(current);
            Assert.Equal("Fallback", current.Description.Name);
            Assert.False(current.CloudArchive.IsSupported);
            Assert.False(current.Statistics.IsSupported);
            Assert.False(current.Achievement.IsSupported);
            Assert.False(current.DLC.IsSupported);
        }

        [Fact]
        public void SettingsAreMadeFromDefaultsSavedAndReloaded()
        {
            // Settings marked false in SettingAttribute are saved under the working directory, so
            // it is moved into TempDir and restored in finally.
            var workingDirectory = Directory.GetCurrentDirectory();
            Directory.CreateDirectory(Path.Combine(TempDir, "game"));
            Directory.SetCurrentDirectory(Path.Combine(TempDir, "game"));
            try
            {
                StartFramework();
                var settings = FrameworkNs.Framework.SettingMgr;
                Assert.Null(settings.GetSetting<AudioSetting>());
                var audio = settings.GetOrLoadSetting<AudioSetting>(out var isNew);
                Assert.True(isNew);
                // A new setting takes its field defaults, here 0.5.
                Assert.Equal(0.5f, audio.Volume);
                Assert.Same(audio, settings.GetSetting<AudioSetting>());

                audio.Volume = 0.8f;
                settings.SaveSetting(audio);
                settings.SaveSetting(new CloudSetting { Slot = 3 });
                // Audio keeps the default and goes under persistentDataPath; Cloud goes under the
                // working directory.
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Settings", "Audio.json")));
                Assert.True(File.Exists(Path.Combine(TempDir, "game", "Settings", "Cloud.json")));

                audio.Volume = 0.1f;
                // Reload reads the saved file, discarding the unsaved 0.1.
                Assert.Equal(0.8f, settings.ReloadSetting<AudioSetting>().Volume);

                // Restart so both values must come from disk and isNew is false.
                StartFramework();
                Assert.Equal(0.8f, FrameworkNs.Framework.SettingMgr.GetOrLoadSetting<AudioSetting>(out isNew).Volume);
                Assert.False(isNew);
                Assert.Equal(3, FrameworkNs.Framework.SettingMgr.GetOrLoadSetting<CloudSetting>(out isNew).Slot);
                Assert.False(isNew);
            }
            finally
            {
                Directory.SetCurrentDirectory(workingDirectory);
            }
        }

        [Fact]
        public void SettingPropertyModifiesAppliesRevertsAndResetsWithItsEvents()
        {
            var raws = new List<int>();
            var modifies = new List<int>();
            var states = new List<bool>();
            // Reset shows 1 is the default and Revert shows 2 is the raw value; the callbacks
            // receive raw and modify changes.
            var quality = new SettingProperty<int>(1, 2, raws.Add, modifies.Add);
            quality.OnModifyStateChanged += () => states.Add(quality.IsModify);

            quality.ModifyValue = 5;
            // Setting the same value twice reports it once.
            quality.ModifyValue = 5;
            // Revert returns the modify value to the raw 2 and reports it without touching raw.
            quality.Revert();
            Assert.Equal(new[] { 5, 2 }, modifies);
            Assert.Equal(new[] { true, false }, states);
            Assert.Empty(raws);

            quality.ModifyValue = 7;
            // Apply commits 7 to raw and clears the modified state.
            quality.Apply();
            Assert.Equal(new[] { 7 }, raws);
            Assert.Equal(new[] { true, false, true, false }, states);

            var volume = new SettingProperty<int>(10, 20) { GetDefaultValue = () => 30 };
            var container = new SettingPropertyContainer();
            container.AddProperty(quality);
            container.AddProperty(volume);
            quality.ModifyValue = 8;
            volume.ModifyValue = 25;
            container.Revert();
            // quality reverts to the applied 7, volume to its raw 20.
            Assert.Equal((7, 20), (quality.ModifyValue, volume.ModifyValue));
            quality.ModifyValue = 8;
            container.Apply();
            Assert.Equal((8, 20), (quality.RawValue, volume.RawValue));
            container.Reset();
            // Reset uses the default 1, and for volume GetDefaultValue's 30 instead of 10.
            Assert.Equal((1, 30), (quality.RawValue, volume.RawValue));
            Assert.False(quality.IsModify);
        }

        [Fact]
        public void EnumEventsReachTheirCallbacksWithUpToSixArguments()
        {
            StartFramework();
            var calls = new List<string>();
            EventCallback onStart = () => calls.Add("start");
            this.Register(GameEvent.Start, onStart);
            this.Register(GameEvent.Score, (int score) => calls.Add("score " + score));
            // The six-argument form: 1 + 2 + 3 + 4 + 5 = 15 after the string.
            this.Register(GameEvent.Over, (int a, int b, int c, int d, int e, string f) => calls.Add(f + (a + b + c + d + e)));

            this.Dispatch(GameEvent.Start);
            // Dispatch with one argument returns that argument.
            Assert.Equal(4, this.Dispatch(GameEvent.Score, 4));
            this.Dispatch(GameEvent.Over, 1, 2, 3, 4, 5, "sum ");
            this.Unregister(GameEvent.Start, onStart);
            // Unregistered, so no second "start" is logged.
            this.Dispatch(GameEvent.Start);

            Assert.Equal(new[] { "start", "score 4", "sum 15" }, calls);
        }

        [Fact]
        public void AnEnumWhoseLargestValueIsZeroKeepsItsOwnSlot()
        {
            StartFramework();
            var calls = new List<string>();
            // SoloEvent.Only and GameEvent.Start are both 0; dispatch must reach only the solo
            // callback.
            this.Register(SoloEvent.Only, () => calls.Add("solo"));
            this.Register(GameEvent.Start, () => calls.Add("start"));

            this.Dispatch(SoloEvent.Only);

            Assert.Equal(new[] { "solo" }, calls);
        }

        [Fact]
        public void PooledEventArgsReachTheirCallbacks()
        {
            StartFramework();
            var scores = new List<int>();
            EventHelper.AEventCallback<ScoreArgs> onScore = args => scores.Add(args.Score);
            this.RegisterA(onScore);

            var sent = ScoreArgs.Get();
            sent.Score = 6;
            Assert.Same(sent, this.DispatchA(sent));
            // Recycle runs OnRecycle, and Get hands back the same instance with Score 0.
            sent.Recycle();
            var reused = ScoreArgs.Get();
            this.UnregisterA(onScore);
            // The callback is unregistered, so scores keeps only the 6.
            this.DispatchA(reused);

            Assert.Same(sent, reused);
            Assert.Equal(0, reused.Score);
            Assert.Equal(new[] { 6 }, scores);
        }

        [Fact]
        public void AThrowingCallbackIsLoggedAndTheOthersStillRun()
        {
            StartFramework();
            var calls = new List<string>();
            // The throwing callbacks come first; both exceptions are logged and the later
            // callbacks still run.
            this.Register(GameEvent.Start, () => throw new InvalidOperationException("start failed"));
            this.Register(GameEvent.Start, () => calls.Add("start"));
            this.RegisterA<ScoreArgs>(_ => throw new InvalidOperationException("score failed"));
            this.RegisterA<ScoreArgs>(args => calls.Add("score"));

            var log = CaptureLog(() =>
            {
                this.Dispatch(GameEvent.Start);
                this.DispatchA(new ScoreArgs());
            });

            Assert.Equal(new[] { "start", "score" }, calls);
            Assert.Contains("start failed", log);
            Assert.Contains("score failed", log);
        }

        [Fact]
        public void LoggerHandsEveryCallToItsHandler()
        {
            var handler = new RecordingHandler();
            var logger = new FrameworkNs.LogNs.Logger(handler);
            var context = new GameObject("context");
            var exception = new InvalidOperationException();
            var parameter = new object[] { 1 };

            logger.Log("log", context);
            logger.LogWarning("warning", context);
            logger.LogError("error", context);
            logger.LogAssert("assert", context);
            logger.LogFormart("log {0}", parameter);
            logger.LogWarningFormart("warning {0}", parameter);
            logger.LogErrorFormart("error {0}", parameter);
            logger.LogAssertFormart("assert {0}", parameter);
            logger.LogFormart(context, "log {0}", parameter);
            logger.LogWarningFormart(context, "warning {0}", parameter);
            logger.LogErrorFormart(context, "error {0}", parameter);
            logger.LogAssertFormart(context, "assert {0}", parameter);
            logger.LogException(exception, context);

            var types = new[] { LogType.Log, LogType.Warning, LogType.Error, LogType.Assert };
            // Four plain calls, four formatted without context, then four with context; the types
            // cycle Log, Warning, Error, Assert.
            for (var i = 0; i < 12; i++)
            {
                var args = handler.Logs[i];
                Assert.Equal(types[i % 4], args.LogType);
                Assert.Equal(types[i % 4].ToString().ToLowerInvariant() + (i < 4 ? "" : " {0}"), args.Content);
                Assert.Same(i < 4 ? null : parameter, args.Parameter);
                Assert.Same(i >= 4 && i < 8 ? null : context, args.Context);
            }

            Assert.Equal(LogType.Exception, handler.Logs[12].LogType);
            Assert.Same(exception, handler.Logs[12].Exception);
            Assert.Same(context, handler.Logs[12].Context);
        }

        [Fact]
        public void RegistryUtilsSetReadTestAndDeleteValues()
        {
            RegistryUtils.SetNodeKey("Software", "Volume", 7);
            // Writing under a missing subkey does not create it, as the IsJudgeNode check shows.
            RegistryUtils.SetNodeKey(@"Software\Missing", "Volume", 7);

            Assert.True(RegistryUtils.IsJudgeNode("Software"));
            Assert.False(RegistryUtils.IsJudgeNode(@"Software\Missing"));
            Assert.True(RegistryUtils.IsJudgeNodeKey("Software", "Volume"));
            Assert.True(RegistryUtils.TryGetNodeKey("Software", "Volume", out int volume));
            Assert.Equal(7, volume);
            // The int 7 also reads back as the string "7".
            Assert.True(RegistryUtils.TryGetNodeKey("Software", "Volume", out string text));
            Assert.Equal("7", text);
            Assert.False(RegistryUtils.TryGetNodeKey(@"Software\Missing", "Volume", out volume));

            RegistryUtils.DeleteNodeKey("Software", "Volume");
            // Deleting a key that is already gone does not throw.
            RegistryUtils.TryDeleteNodeKey("Software", "Volume");
            Assert.False(RegistryUtils.IsJudgeNodeKey("Software", "Volume"));
            // The failed read may log, so it runs inside CaptureLog.
            CaptureLog(() => Assert.False(RegistryUtils.TryGetNodeKey("Software", "Volume", out volume)));
        }

        [Fact]
        public void UnityRegistryUtilsReadThePlayersScreenValues()
        {
            // No screen keys are set yet, so this fails.
            Assert.False(UnityRegistryUtils.TryGetScreenResolution(out _));

            UnityRegistryUtils.SetValue("Screenmanager Resolution Width_h182942802", 1920);
            // The height is stored as a string and still reads back as 1080.
            UnityRegistryUtils.SetValue("Screenmanager Resolution Height_h2627697771", "1080");
            UnityRegistryUtils.SetValue("Screenmanager Fullscreen mode_h3630240806", 1);

            Assert.True(UnityRegistryUtils.TryGetScreenResolution(out var resolution));
            Assert.Equal(new Vector2Int(1920, 1080), resolution);
            Assert.True(UnityRegistryUtils.TryScreenFullscreenMode(out var mode));
            Assert.Equal(1, mode);
            // UnityRegistryUtils writes under the player's own registry key.
            Assert.True(RegistryUtils.TryGetNodeKey(@"Software\DefaultCompany\Framework", "Screenmanager Fullscreen mode_h3630240806", out mode));
        }

        private enum GameEvent
        {
            Start,
            Score,
            Over,
        }

        private enum SoloEvent
        {
            Only,
        }

        private class ScoreArgs : EventArgs<ScoreArgs>
        {
            public int Score;

            /// <summary>
            /// Reset here so a reused instance starts at 0.
            /// </summary>
            protected override void OnRecycle() => Score = 0;
        }

        private class ItemConfig : IConfig, ILoadableConfig
        {
            public bool Loaded;

            public void OnLoad() => Loaded = true;
        }

        private class BrokenConfig : IConfig, ILoadableConfig
        {
            public void OnLoad() => throw new InvalidOperationException("bad config");
        }

        private class GameConfigLoader : IConfigLoader
        {
            public void LoadAllConfig(Action<IConfig> onLoadConfigCallback, Action onLoadCompleted)
            {
                onLoadConfigCallback(new ItemConfig());
                onLoadConfigCallback(new BrokenConfig());
                onLoadCompleted();
            }
        }

        [Setting("Audio")]
        private class AudioSetting : ISetting
        {
            public float Volume = 0.5f;
        }

        /// <summary>
        /// false keeps this setting under the working directory, not persistentDataPath.
        /// </summary>
        [Setting("Cloud", false)]
        private class CloudSetting : ISetting
        {
            public int Slot;
        }

        private class RecordingHandler : ILoggerHandler
        {
            public readonly List<LogArgs> Logs = new List<LogArgs>();

            public bool Enable { get; set; }

            public void Log(LogArgs logArgs) => Logs.Add(logArgs);
        }
    }
}
