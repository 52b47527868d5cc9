/*
 * Tests the asset manager against a temporary Resources folder. The constructor writes note.txt
 * and star.png under TempDir/Resources/Icons, makes TempDir the working directory and starts the
 * framework. Dispose restores the directory before the base cleanup. The tests cover synchronous
 * and async loads, how pending loads are shared and cancelled, unloading, the Asset wrapper, and
 * containers and tables keyed by id or name. Each async load here finishes within the frames that
 * RunFrames advances.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FrameworkNs.AssetNs;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Framework.Tests
{
    public class AssetTests : TestBase
    {
        /// <summary>
        /// Id 3, "gone", has a reference but the constructor never writes its file, so lookups by 3
        /// or "gone" find the reference but no asset.
        /// </summary>
        private static readonly IconRef[] Refs =
        {
            new IconRef { Id = 1, Name = "star", VirtualPath = "Icons/star.png" },
            new IconRef { Id = 2, Name = "note", VirtualPath = "Icons/note.txt" },
            new IconRef { Id = 3, Name = "gone", VirtualPath = "Icons/gone.png" },
        };

        /// <summary>
        /// Captured as a field before the constructor changes directory, so Dispose can restore it
        /// for later tests.
        /// </summary>
        private readonly string workingDirectory = Directory.GetCurrentDirectory();

        public AssetTests()
        {
            var icons = Path.Combine(TempDir, "Resources", "Icons");
            Directory.CreateDirectory(icons);
            File.WriteAllText(Path.Combine(icons, "note.txt"), "note");
            File.WriteAllBytes(Path.Combine(icons, "star.png"), new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
            // The loader finds the Resources folder through the working directory, which now holds
            // it.
            Directory.SetCurrentDirectory(TempDir);
            StartFramework();
        }

        public override void Dispose()
        {
            Directory.SetCurrentDirectory(workingDirectory);
            base.Dispose();
        }

        private static AssetManager Assets => FrameworkNs.Framework.AssetMgr;

        [Fact]
        public void LoadAssetCutsTheExtensionAndIsRefusedOnlyWhileThePathLoadsAsync()
        {
            // A synchronous load names the asset after the file without its extension:
            // "Icons/star.png" gives "star".
            Assert.Equal("star", Assets.LoadAsset<Texture2D>("Icons/star.png").name);

            Assets.LoadAssetAsync<Object>("Icons/note.txt");
            // While an async load of this path is pending, the synchronous load gives null; one
            // frame later the same call returns the loaded asset.
            Assert.Null(Assets.LoadAsset<Object>("Icons/note.txt"));
            RunFrames(1);
            Assert.Equal("note", Assets.LoadAsset<Object>("Icons/note.txt").name);
        }

        [Fact]
        public void LoadAssetAsyncServesOneLoadToEveryRequestAndCallsBackOnce()
        {
            var got = new List<Object>();
            AssetAsyncOperate<Object> first = null, second = null;

            IEnumerator Routine()
            {
                // One overload's callback receives the asset, the other's receives the operation;
                // neither runs before the load completes.
                first = Assets.LoadAssetAsync<Object>("Icons/note.txt", asset => got.Add(asset));
                second = Assets.LoadAssetAsync<Object>("Icons/note.txt", operate => got.Add(operate.Asset));
                Assert.Empty(got);
                yield return first;
            }

            RunCoroutine(Routine());
            RunFrames(2);

            // The second request got the pending operation itself, and each callback ran once with
            // the same object.
            Assert.Same(first, second);
            Assert.Equal(2, got.Count);
            Assert.Equal("note", got[0].name);
            Assert.Same(got[0], got[1]);

            // A path already loaded completes at once and runs its callback straight away, taking
            // the count from 2 to 3.
            var loaded = Assets.LoadAssetAsync<Object>("Icons/note.txt", asset => got.Add(asset));
            Assert.True(loaded.IsDone);
            Assert.Same(got[0], loaded.Asset);
            Assert.Equal(3, got.Count);
        }

        [Fact]
        public void CancelDropsTheLoadAndItsCallbacks()
        {
            var called = false;
            var cancelled = Assets.LoadAssetAsync<Object>("Icons/note.txt", (Object asset) => called = true);
            cancelled.Cancel();

            // After Cancel the path is no longer pending, so the synchronous load succeeds and a
            // new async request builds a new operation.
            Assert.NotNull(Assets.LoadAsset<Object>("Icons/note.txt"));
            var again = Assets.LoadAssetAsync<Object>("Icons/note.txt");
            Assert.NotSame(cancelled, again);
            RunFrames(1);

            // The cancelled operation's callback never ran, even after the new load finished.
            Assert.False(called);
            Assert.Equal("note", again.Asset.name);
        }

        [Fact]
        public void UnloadAssetAndUnloadAllAssetMakeTheNextRequestLoadAgain()
        {
            var first = Assets.LoadAssetAsync<Object>("Icons/note.txt");
            RunFrames(1);

            Assets.UnloadAsset(first.Asset);
            // UnloadAsset removed the asset from the cache, so the next request has to load again
            // and yields a different object.
            var second = Assets.LoadAssetAsync<Object>("Icons/note.txt");
            Assert.False(second.IsDone);
            RunFrames(1);
            Assert.NotSame(first.Asset, second.Asset);

            Assets.UnloadAllAsset();
            // UnloadAllAsset clears every cached path in the same way.
            Assert.False(Assets.LoadAssetAsync<Object>("Icons/note.txt").IsDone);
        }

        [Fact]
        public void AssetLoadsOnFirstValuePreloadsAsyncAndReleaseDropsIt()
        {
            var asset = new Asset<Object>("Icons/note.txt");
            // The first read of Value loads synchronously.
            var value = asset.Value;
            Assert.Equal("note", value.name);

            Object preloaded = null;
            // Preloading an asset that is already held needs no coroutine: it returns null and
            // calls back at once with the held object.
            Assert.Null(asset.Preload(loaded => preloaded = loaded));
            Assert.Same(value, preloaded);

            Assets.UnloadAsset(value);
            // Unloading through the manager does not clear the wrapper's own reference; only
            // Release does, after which Preload returns a coroutine that loads a new object.
            Assert.Same(value, asset.Value);
            asset.Release();
            RunCoroutine(asset.Preload(loaded => preloaded = loaded));
            Assert.NotSame(value, preloaded);
            Assert.Same(preloaded, asset.Value);
        }

        [Fact]
        public void AssetContainerFindsAssetsByOneOrTwoKeys()
        {
            var byId = new AssetContainer<int, Object, IconRef>(Refs, Assets.AssetLoader);
            Assert.Equal("star", byId.GetAsset(1).name);
            // Id 3 has a reference but no file, and id 9 has neither; both miss.
            Assert.False(byId.TryGetAsset(3, out _));
            Assert.False(byId.TryGetAsset(9, out _));
            Assert.True(byId.TryGetVirtualReference(2, out var reference));
            Assert.Equal("Icons/note.txt", reference.VirtualPath);
            byId.ClearAssets();
            // After ClearAssets even id 1, which loaded above, is no longer found.
            Assert.False(byId.TryGetAsset(1, out _));

            var byBoth = new AssetContainer<int, string, Object, IconRef>(Refs, Assets.AssetLoader);
            Assert.Same(byBoth.GetAsset(2), byBoth.GetAsset("note"));
            Assert.Equal("note", byBoth.GetAsset("note").name);
            // TryGetKey1 maps a name to its id and TryGetKey2 maps an id to its name.
            Assert.True(byBoth.TryGetKey1("star", out var id));
            Assert.Equal(1, id);
            Assert.True(byBoth.TryGetKey2(3, out var name));
            Assert.Equal("gone", name);
            Assert.False(byBoth.TryGetAsset("gone", out _));
        }

        [Fact]
        public void AssetTableIndicesFindAssetsByKeyAndType()
        {
            var table = new IconTable();

            Assert.Equal("star", table.ById[1].name);
            Assert.Equal("note", table.ByName.Get("note").name);
            Assert.True(table.ByName.TryGet("star", out Texture2D star));
            Assert.Same(table.ById[1], star);
            // note.txt is not a Texture2D, so the typed lookup fails even though id 2 exists; id 3
            // has no file, so it fails even as Object.
            Assert.False(table.ById.TryGet(2, out Texture2D _));
            Assert.False(table.ById.TryGet(3, out Object _));
            Assert.Null(table.ById.Get(9));

            // Reloading with a new list rebuilds both indices, so id 9 now resolves and id 1 is
            // gone.
            table.Reload(new[] { new IconRef { Id = 9, Name = "note", VirtualPath = "Icons/note.txt" } });
            Assert.Equal("note", table.ById.Get(9).name);
            Assert.False(table.ById.TryGetVirtualReference(1, out _));
        }

        /// <summary>
        /// Implements the key interface twice so tables and containers can index the same
        /// references by int or by string.
        /// </summary>
        private struct IconRef : IAssetVirtualReference<int>, IAssetVirtualReference<string>
        {
            public int Id;
            public string Name;

            public string VirtualPath { get; set; }

            int IAssetVirtualReference<int>.Key => Id;

            string IAssetVirtualReference<string>.Key => Name;
        }

        private class IconTable : AssetTable<Object, IconRef>
        {
            public readonly IAssetTableIndex<int> ById;
            public readonly IAssetTableIndex<string> ByName;

            public IconTable()
            {
                ById = CreateTableIndex(reference => reference.Id);
                ByName = CreateTableIndex(reference => reference.Name);
            }

            /// <summary>
            /// Fills the table from Refs when it wakes, which the indices above rely on for their
            /// first lookups.
            /// </summary>
            protected override void OnWakeup() => Init(Refs);

            public void Reload(IList<IconRef> refs) => Init(refs);
        }
    }
}
