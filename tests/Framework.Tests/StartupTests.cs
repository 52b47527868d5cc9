using System;
using FrameworkNs;
using FrameworkNs.AssetNs;
using FrameworkNs.IoC;
using Xunit;
using Object = UnityEngine.Object;

namespace Framework.Tests
{
    public class StartupTests : TestBase
    {
        [Fact]
        public void HostStartBringsUpAllServicesAndDisposeClearsThem()
        {
            StartFramework();

            Assert.True(FrameworkNs.Framework.IsInited);
            Assert.NotNull(FrameworkNs.Framework.I18nMgr);
            Assert.NotNull(FrameworkNs.Framework.AssetMgr);
            Assert.NotNull(FrameworkNs.Framework.ModuleMgr);
            Assert.NotNull(FrameworkNs.Framework.ArchiveMgr);
            Assert.NotNull(FrameworkNs.Framework.ConfigMgr);
            Assert.NotNull(FrameworkNs.Framework.DistributeChannel);
            Assert.NotNull(FrameworkNs.Framework.Event);
            Assert.NotNull(FrameworkNs.Framework.SettingMgr);
            Assert.NotNull(FrameworkNs.Framework.FileManager);

            FrameworkNs.Framework.Dispose();

            Assert.False(FrameworkNs.Framework.IsInited);
            Assert.Null(FrameworkNs.Framework.AssetMgr);
            Assert.Null(FrameworkNs.Framework.ModuleMgr);
        }

        [Fact]
        public void DefaultsAreInjectedAndSingletonsShared()
        {
            StartFramework();

            Assert.IsType<ResourcesLoader>(FrameworkNs.Framework.AssetMgr.AssetLoader);
            Assert.NotNull(FrameworkNs.Framework.I18nMgr.LocalizationFactory);
            Assert.Same(FrameworkNs.Framework.AssetMgr, FrameworkNs.Framework.ServiceContainer.GetService<AssetManager>());
        }

        [Fact]
        public void RegistrationInCallbackReplacesDefault()
        {
            StartFramework(builder => builder.Register<GameAssetLoader>().AsService<IAssetLoader>().AsSingleton());

            Assert.IsType<GameAssetLoader>(FrameworkNs.Framework.AssetMgr.AssetLoader);
            Assert.Contains("IAssetLoader => GameAssetLoader", FrameworkNs.Framework.GetDependency());
        }

        private class GameAssetLoader : IAssetLoader
        {
            public T Load<T>(string path) where T : Object => null;
            public AssetAsyncOperate<T> LoadAsync<T>(string path) where T : Object => throw new NotSupportedException();
            public void Unload(Object asset)
            {
            }
        }
    }
}
