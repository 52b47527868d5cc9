/*
 * Drives the framework's module manager through nested test modules that each record their
 * lifecycle calls into the static Log, so each test can assert the exact order of create, async
 * load, load, start, tick, stop, unload and dispose. Each test starts the framework, runs load
 * coroutines with RunCoroutine and frames with RunFrames, and then checks Log and the captured
 * engine output. The scene numbers in the ModuleScene attributes decide which modules a test gets:
 * 301 for the sorted trio, 302 for partial unloading, 303 for a dependency cycle, and 305 for
 * sub-modules. asyncLoadHook lets a test run its own code in the middle of AsyncModule's async
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FrameworkNs;
using FrameworkNs.ConfigNs;
using FrameworkNs.IoC;
using UnityEngine;
using Xunit;
using Fw = FrameworkNs.Framework;

namespace Framework.Tests
{
    public class ModuleTests : TestBase
    {
        // What the game's modules below did, in order.
        private static readonly List<string> Log = new List<string>();
        /// <summary>
        /// AsyncModule.OnAsyncLoad invokes this when it is set, so a test can act while loading is
        /// still in progress.
        /// </summary>
        private static Action asyncLoadHook;

        /// <summary>
        /// xUnit builds a new instance for every test, but Log and asyncLoadHook are static, so
        /// each test resets them here before it runs.
        /// </summary>
        public ModuleTests()
        {
            Log.Clear();
            asyncLoadHook = null;
        }

        /// <summary>
        /// Runs an action and returns what the engine's Debug wrote meanwhile.
        /// </summary>
        [Fact]
        public void ModulesOfASceneAreCreatedLoadedTickedAndDisposed()
        {
            StartFramework();
            var progress = new List<float>();

            // Scene 301 holds LastModule, AsyncModule and TickingModule, and the progress callback
            // must end at exactly 1.
            RunCoroutine(Fw.ModuleMgr.LoadModulesAsync(301, progress.Add));

            Assert.NotNull(TickingModule.Instance);
            Assert.Equal(1f, progress.Last());
            // Create order is not checked, only that all three modules were created.
            Assert.Equal(3, Log.Count(l => l.StartsWith("create")));
            // AsyncModule's async step runs first, and the coroutine it started must finish ("work
            // done") before any OnLoad; loads then follow the sort: TickingModule (Before
            // AsyncModule), AsyncModule, then LastModule (AfterAll).
            Assert.Equal(new[] { "async AsyncModule", "work done", "load TickingModule", "load AsyncModule", "load LastModule" },
                Log.Where(l => !l.StartsWith("create")));

            Log.Clear();
            Fw.ModuleMgr.StartModules();
            // One frame at delta 0.5 gives update and late 0.5, but fixed gets 0.02 whatever the
            // frame delta is; only TickingModule implements the tick interfaces.
            PlayerLoop.FrameDeltaTime = 0.5f;
            RunFrames(1);
            Fw.ModuleMgr.StopModules();
            // This second frame, after StopModules, must add nothing to Log, which shows that
            // stopped modules no longer tick.
            RunFrames(1);
            Assert.Equal(new[]
            {
                "start TickingModule", "start AsyncModule", "start LastModule", "fixed 0.02", "update 0.5", "late 0.5",
                "stop TickingModule", "stop AsyncModule", "stop LastModule",
            }, Log);

            Log.Clear();
            var unload = new HashSet<Type>();
            // TickingModule is also in scene 302, so only LastModule and AsyncModule go into the
            // unload set.
            Fw.ModuleMgr.GetUnloadModuleByNewScene(302, unload);
            Fw.ModuleMgr.UnloadModules(unload);
            Fw.ModuleMgr.DisposeModules();
            // Unloading runs in reverse load order; dispose then covers all three modules,
            // TickingModule last.
            Assert.Equal(new[]
            {
                "unload LastModule", "unload AsyncModule", "dispose LastModule", "dispose AsyncModule", "dispose TickingModule",
            }, Log);
            // Disposing clears the static Instance as well as the manager's entry.
            Assert.Null(TickingModule.Instance);
            Assert.Null(Fw.ModuleMgr.GetModule<TickingModule>());
        }

        [Fact]
        public void ModulesAreFoundCalledByInterfaceAndWaitedForWhileLoading()
        {
            StartFramework();
            var modules = Fw.ModuleMgr;
            // Registering the callbacks from inside OnAsyncLoad tests callbacks that are added
            // while the scene is still loading.
            asyncLoadHook = () =>
            {
                // The number, not the order of registration, sets the order in the expected log
                // (0, then 1, then 2), and all three run before Work finishes.
                modules.AddLoadingCallback(() => Log.Add("after Last 2"), 2, typeof(LastModule), typeof(AsyncModule));
                modules.AddLoadingCallback(() => Log.Add("after Last 1"), 1, typeof(AsyncModule), typeof(LastModule));
                modules.AddLoadingCallback(() => Log.Add("at once"), 0, typeof(TickingModule));
            };

            RunCoroutine(modules.LoadModulesAsync(301, null));

            // Create and load lines are filtered out, leaving only the async step, the callbacks
            // and the coroutine's end.
            Assert.Equal(new[] { "async AsyncModule", "at once", "after Last 1", "after Last 2", "work done" },
                Log.Where(l => !l.StartsWith("create") && !l.StartsWith("load")));
            Assert.Same(TickingModule.Instance, modules.GetModule<TickingModule>());
            Assert.Same(LastModule.Instance, modules.GetModuleByType(typeof(LastModule)));
            // OwnerModule belongs to scene 305, which is not loaded, so the lookup yields null.
            Assert.Null(modules.GetModuleByType(typeof(OwnerModule)));
            // Loaded modules that implement the interface are returned in load order.
            Assert.Equal(new IGameHook[] { TickingModule.Instance, AsyncModule.Instance, LastModule.Instance }, modules.GetModules<IGameHook>());

            Log.Clear();
            var output = CaptureLog(() =>
            {
                // TickingModule's Hook throws; both passes still reach the other modules, forward
                // and then in reverse, and the exception message reaches the engine log.
                modules.ExecuteInterface<IGameHook>(m => m.Hook());
                modules.ExecuteInterfaceReverse<IGameHook>(m => m.Hook());
            });
            Assert.Equal(new[] { "hook AsyncModule", "hook LastModule", "hook LastModule", "hook AsyncModule" }, Log);
            Assert.Contains("hook failed", output);
        }

        [Fact]
        public void SubModulesGetTheirOwnerConfigAndFollowItsLifecycle()
        {
            // A GameConfigLoader singleton serves as the IConfigLoader, so InitAsync has one
            // GameConfig to store.
            StartFramework(builder => builder.Register<GameConfigLoader>().AsService<IConfigLoader>().AsSingleton());
            // Config is initialised before loading, so the GetConfig calls below have a GameConfig
            // to return.
            RunCoroutine(Fw.ConfigMgr.InitAsync());
            // Scene 305 contains only OwnerModule; its After(AsyncModule) names a module that is
            // absent here, and the expected log shows it loads anyway.
            RunCoroutine(Fw.ModuleMgr.LoadModulesAsync(305, null));
            var owner = OwnerModule.Instance;
            // Subs[0] is TickingSub because the constructor adds it first.
            var first = (TickingSub)owner.Subs[0];

            // Both ways of adding a sub-module, by type and by instance, set Owner to the
            // collection's owner.
            Assert.Same(owner, first.Owner);
            Assert.Same(owner, owner.Subs[1].Owner);
            Assert.NotNull(first.GetConfig<GameConfig>());
            // A sub-module's GetConfig returns the same object as ConfigMgr's and as its owner's.
            Assert.Same(Fw.ConfigMgr.GetConfig<GameConfig>(), first.GetConfig<GameConfig>());
            Assert.Same(first.GetConfig<GameConfig>(), owner.GetConfig<GameConfig>());
            // Sub-modules come before their owner, in the order they were added.
            Assert.Equal(new IGameHook[] { first, owner.Subs[1], owner }, Fw.ModuleMgr.GetModulesAndSubModules<IGameHook>());

            Fw.ModuleMgr.StartModules();
            PlayerLoop.FrameDeltaTime = 0.25f;
            RunFrames(1);
            Fw.ModuleMgr.StopModules();
            RunFrames(1);
            Fw.ModuleMgr.UnloadModules(new HashSet<Type> { typeof(OwnerModule) });
            // The owner's step always comes before its subs' steps; only TickingSub has an async
            // step and ticks (0.25); DisposeModules is never called, so nothing is disposed.
            Assert.Equal(new[]
            {
                "create OwnerModule", "async TickingSub", "load OwnerModule", "load TickingSub", "load PlainSub",
                "start OwnerModule", "start TickingSub", "start PlainSub", "update TickingSub 0.25",
                "stop OwnerModule", "stop TickingSub", "stop PlainSub",
                "unload OwnerModule", "unload TickingSub", "unload PlainSub",
            }, Log);

            // A collection built without an owner leaves Owner null on the sub-modules it adds.
            var loose = new SubModuleCollection<GameSubModule, OwnerModule>();
            Assert.Null(loose.AddSubModule<PlainSub>().Owner);
        }

        [Fact]
        public void ModulesBelongToTheScenesTheyNameAndAreSortedByTheirAttributes()
        {
            StartFramework();
            var repertory = Fw.ServiceContainer.GetService<IModuleRepertory>();
            var priorities = new Dictionary<Type, int>();
            var types = new[] { typeof(LastModule), typeof(OwnerModule), typeof(AsyncModule), typeof(TickingModule) };
            // SortModules reports each type's priority through the callback; whatever the input
            // order, sorting by it gives TickingModule, AsyncModule, OwnerModule (After
            // AsyncModule), then LastModule (AfterAll).
            repertory.SortModules(types, (type, priority) => priorities[type] = priority);

            Assert.Equal(new[] { typeof(TickingModule), typeof(AsyncModule), typeof(OwnerModule), typeof(LastModule) },
                types.OrderBy(t => priorities[t]));

            // No ModuleScene attribute means scene 0; -1 puts a module in every scene, even 9999,
            // which no module names; TickingModule is only in 301 and 302.
            Assert.Contains(typeof(UnscopedModule), repertory.GetModuleTypes(0));
            Assert.DoesNotContain(typeof(TickingModule), repertory.GetModuleTypes(0));
            Assert.Contains(typeof(EverySceneModule), repertory.GetModuleTypes(0));
            Assert.Contains(typeof(EverySceneModule), repertory.GetModuleTypes(302));
            Assert.Contains(typeof(TickingModule), repertory.GetModuleTypes(302));
            Assert.DoesNotContain(typeof(AsyncModule), repertory.GetModuleTypes(302));
            Assert.Contains(typeof(EverySceneModule), repertory.GetModuleTypes(9999));
            Assert.DoesNotContain(typeof(TickingModule), repertory.GetModuleTypes(9999));
        }

        [Fact]
        public void ACycleOrAFailingModuleIsLoggedAndTheSceneStillLoads()
        {
            StartFramework();

            var output = CaptureLog(() =>
            {
                // CycleA and CycleB each load after the other; the cycle path is logged, and both
                // still load.
                RunCoroutine(Fw.ModuleMgr.LoadModulesAsync(303, null));
                Fw.ModuleMgr.StartModules();
            });

            Assert.Contains("CycleA->CycleB->CycleA", output);
            // CycleB's OnStart throws, and the failure is logged without stopping CycleA from
            // starting.
            Assert.Contains("start failed", output);
            Assert.Contains("load CycleA", Log);
            Assert.Contains("load CycleB", Log);
            Assert.Contains("start CycleA", Log);

            Log.Clear();
            var progress = new List<float>();
            // Called with no arguments, this unloads both loaded cycle modules.
            Fw.ModuleMgr.UnloadModules();
            RunCoroutine(Fw.ModuleMgr.LoadModulesAsync(303, progress.Add));
            // Only the first word of each entry is compared, sorted, so the check needs two loads
            // and two unloads in any order.
            Assert.Equal(new[] { "load", "load", "unload", "unload" }, Log.Select(l => l.Split(' ')[0]).OrderBy(l => l));
            Assert.Equal(1f, progress.Last());
        }

        /// <summary>
        /// Tests look modules and sub-modules up by this interface and call it through
        /// ExecuteInterface.
        /// </summary>
        public interface IGameHook
        {
            void Hook();
        }

        // The game's modules. Each logs what the framework asks it to do.
        private abstract class LoggingModule<T> : Module<T>, IGameHook where T : LoggingModule<T>
        {
            /// <summary>
            /// T is always the concrete module itself, so each log entry carries the module's own
            /// class name.
            /// </summary>
            private static string Name => typeof(T).Name;

            public virtual void Hook() => Log.Add("hook " + Name);

            protected override void OnCreate() => Log.Add("create " + Name);

            protected override void OnLoad()
            {
                Log.Add("load " + Name);
                base.OnLoad();
            }

            protected override void OnStart()
            {
                Log.Add("start " + Name);
                base.OnStart();
            }

            protected override void OnStop()
            {
                Log.Add("stop " + Name);
                base.OnStop();
            }

            protected override void OnUnload()
            {
                Log.Add("unload " + Name);
                base.OnUnload();
            }

            protected override void OnDispose() => Log.Add("dispose " + Name);
        }

        // Scene 301's modules are declared against the order they load in: only the sort puts them right.
        [ModuleScene(301)]
        [AfterAll]
        private class LastModule : LoggingModule<LastModule>
        {
        }

        [ModuleScene(301)]
        private class AsyncModule : LoggingModule<AsyncModule>, IAsyncLoadableModule
        {
            /// <summary>
            /// The method itself ends at once, but test 1 expects Work, started on the context, to
            /// finish before any OnLoad.
            /// </summary>
            public IEnumerator OnAsyncLoad(AsyncLoadContext asyncLoadContext)
            {
                Log.Add("async AsyncModule");
                asyncLoadHook?.Invoke();
                asyncLoadContext.StartCoroutine(Work());
                yield break;
            }

            /// <summary>
            /// The two yields keep Work running for two resumptions before it logs.
            /// </summary>
            private static IEnumerator Work()
            {
                yield return null;
                yield return null;
                Log.Add("work done");
            }
        }

        [ModuleScene(301, 302)]
        [Before(typeof(AsyncModule))]
        private class TickingModule : LoggingModule<TickingModule>, IUpdatable, ILateUpdatable, IFixedUpdatable
        {
            /// <summary>
            /// Throwing here lets the tests check that interface calls go on past a failing module.
            /// </summary>
            public override void Hook() => throw new InvalidOperationException("hook failed");
            public void OnUpdate(float dt) => Log.Add($"update {dt}");
            public void OnLateUpdate(float dt) => Log.Add($"late {dt}");
            public void OnFixedUpdate(float dt) => Log.Add($"fixed {dt}");
        }

        [ModuleScene(303)]
        [After(typeof(CycleB))]
        private class CycleA : LoggingModule<CycleA>
        {
        }

        [ModuleScene(303)]
        [After(typeof(CycleA))]
        private class CycleB : LoggingModule<CycleB>
        {
            /// <summary>
            /// Overrides without logging or calling base, so "start CycleB" never appears.
            /// </summary>
            protected override void OnStart() => throw new InvalidOperationException("start failed");
        }

        [ModuleScene(305)]
        [After(typeof(AsyncModule))]
        private class OwnerModule : LoggingModule<OwnerModule>
        {
            public readonly SubModuleCollection<GameSubModule, OwnerModule> Subs;

            public OwnerModule()
            {
                // Passing this makes OwnerModule the Owner of every sub-module added below.
                Subs = new SubModuleCollection<GameSubModule, OwnerModule>(this);
                Subs.AddSubModule<TickingSub>();
                Subs.AddSubModule(new PlainSub());
            }

            protected override IReadOnlyList<ISubModule> readOnlySubModules => Subs;
        }

        /// <summary>
        /// Logs through GetType().Name, so one class serves both TickingSub and PlainSub.
        /// </summary>
        private class GameSubModule : SubModule<OwnerModule>, IGameHook
        {
            public void Hook() => Log.Add("hook " + GetType().Name);
            protected override void OnLoad() => Log.Add("load " + GetType().Name);
            protected override void OnStart() => Log.Add("start " + GetType().Name);
            protected override void OnStop() => Log.Add("stop " + GetType().Name);
            protected override void OnUnload() => Log.Add("unload " + GetType().Name);
        }

        private class TickingSub : GameSubModule, IUpdatable, IAsyncLoadableModule
        {
            public void OnUpdate(float dt) => Log.Add($"update TickingSub {dt}");

            public IEnumerator OnAsyncLoad(AsyncLoadContext asyncLoadContext)
            {
                Log.Add("async TickingSub");
                yield return null;
            }
        }

        private class PlainSub : GameSubModule
        {
        }

        // A module without [ModuleScene] belongs to scene 0; one marked -1 to every scene.
        private class UnscopedModule : IModule
        {
        }

        [ModuleScene(-1)]
        private class EverySceneModule : IModule
        {
        }

        private class GameConfig : IConfig
        {
        }

        public class GameConfigLoader : IConfigLoader
        {
            /// <summary>
            /// Hands over one GameConfig and then signals completion, both synchronously.
            /// </summary>
            public void LoadAllConfig(Action<IConfig> onLoadConfigCallback, Action onLoadCompleted)
            {
                onLoadConfigCallback(new GameConfig());
                onLoadCompleted();
            }
        }
    }
}
