/*
 * Owns the lifetime of a scene's modules. It instantiates the module types reported by the
 * injected repertory, keeps them in one ordered list plus a type-keyed dictionary, and drives them
 * through create, async-load, load, start, stop, unload and dispose hooks, plus three-pass archive
 * load and save. Each hook is reached through interface references cached on a per-module item,
 * and modules implementing IHoldSubModule also have their sub-modules visited for update
 * registration, async load and archive passes. Modules exist only after LoadModulesAsync has run,
 * so every other lifecycle call acts on what that call created. During each loading step, callers
 * can queue callbacks that fire once the listed module types finish that step, and most hook
 * exceptions are logged while the loop moves on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FrameworkNs.ArchiveNs;
using FrameworkNs.IoC;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace FrameworkNs
{
    [Service(true)]
    public class ModuleManager
    {
        /// <summary>
        /// Read again on every access; all logging in this class, including the direct
        /// Debug.unityLogger calls, ends up in Unity's default logger.
        /// </summary>
        private ILogger logger => Debug.unityLogger;

        /// <summary>
        /// True from the start of LoadModule until its last step finishes; if the coroutine is
        /// stopped partway it stays true.
        /// </summary>
        private bool isLoadingModule;
        public bool IsLoadingModule => isLoadingModule;

        #region AsyncLoadModule

        /// <summary>
        /// Collects the three load-stage handles below so that one Progress value covers create,
        /// async load and load; LoadModulesAsync resets it before each run.
        /// </summary>
        private readonly ProgressGroup loadModuleProgressGroup = new();

        /// <summary>
        /// One named handle per load step; LoadModule drives them in the order create, async load,
        /// load.
        /// </summary>
        private readonly ProgressGroup.Handle createModuleProgress = new("CreateModule");
        private readonly ProgressGroup.Handle asyncLoadModuleProgress = new("AsyncLoadModule");
        private readonly ProgressGroup.Handle loadModuleProgress = new("LoadModule");

        #endregion

        #region LoadModuleArchive

        /// <summary>
        /// Separate group for archive loading, so its progress restarts from zero independently of
        /// module loading; the same group is handed to moduleLoadAsyncOperation.
        /// </summary>
        private readonly ProgressGroup loadModuleArchiveProgressGroup = new();
        private readonly ProgressGroup.Handle loadModuleArchiveProgress = new("LoadModuleArchive");

        #endregion

        /// <summary>
        /// Null until the container injects it, and both GetModuleTypes and SortModules are called
        /// through it, so loading cannot run before injection.
        /// </summary>
        [DependencyInjection]
        private IModuleRepertory moduleRepertory;

        /// <summary>
        /// Types that have finished the step currently running (create, async load, load, or one
        /// archive pass), which AddLoadingCallback treats as already done. It is cleared at the
        /// start of each step, but not after the last step of a run, so callbacks added afterwards
        /// for those types run at once.
        /// </summary>
        private readonly HashSet<Type> stepCompletedModule = new();
        /// <summary>
        /// Modules in run order: creation order, then re-sorted by priority after each create step
        /// that adds modules. Forward passes, and UnloadModules without a set, follow this order,
        /// while DisposeModules and ExecuteInterfaceReverse walk it backwards.
        /// </summary>
        private readonly List<ModuleItem> loadingModules = new();
        /// <summary>
        /// The same items keyed by concrete module type; entries are added in CreateModules and
        /// removed in DisposeModules together with loadingModules, so lookups by type see the
        /// instance in the list.
        /// </summary>
        private readonly Dictionary<Type, ModuleItem> moduleDict = new();

        /// <summary>
        /// Its IsDone is false while LoadModuleArchive runs and becomes true once its last pass and
        /// waits complete.
        /// </summary>
        private ModuleLoadAsyncOperation moduleLoadAsyncOperation;

        /// <summary>
        /// Joins every progress handle to its group before any load runs; the handles are not
        /// regrouped afterwards, only reported through.
        /// </summary>
        internal ModuleManager()
        {
            createModuleProgress.SetGroup(loadModuleProgressGroup, 1.0f);
            asyncLoadModuleProgress.SetGroup(loadModuleProgressGroup, 1.0f);
            loadModuleProgress.SetGroup(loadModuleProgressGroup, 1.0f);

            loadModuleArchiveProgress.SetGroup(loadModuleArchiveProgressGroup, 1.0f);

            moduleLoadAsyncOperation = new(loadModuleArchiveProgressGroup);
        }

        /// <summary>
        /// Calls OnStop on each module in list order, then unregisters the update hooks of its
        /// sub-modules and then of the module itself, mirroring what StartModules registered. A
        /// throwing OnStop is logged and the module is still unregistered. Items stay in the list
        /// with IsLoaded unchanged; unloading and removal are left to UnloadModules and
        /// DisposeModules.
        /// </summary>
        public void StopModules()
        {
            foreach (var moduleItem in loadingModules)
            {
                try
                {
                    moduleItem.StartableModule?.OnStop();
                }
                catch (Exception e)
                {
                    Debug.unityLogger.LogException(e);
                }

                if (moduleItem.Module is IHoldSubModule moduleHoldSubModule)
                {
                    // SubModules is read again here, so if a module changed its list after
                    // StartModules, the current entries are unregistered rather than the ones
                    // registered then.
                    var subModules = moduleHoldSubModule.SubModules;
                    if (subModules != null)
                    {
                        for (var i = 0; i < subModules.Count; i++)
                        {
                            var subModule = subModules[i];
                            if (subModule is IFixedUpdatable fixedUpdatable)
                            {
                                FixedUpdatableManager.Instance.Unregister(fixedUpdatable);
                            }

                            if (subModule is ILateUpdatable lateUpdatable)
                            {
                                LateUpdatableManager.Instance.Unregister(lateUpdatable);
                            }

                            if (subModule is IUpdatable updatable)
                            {
                                UpdatableManager.Instance.Unregister(updatable);
                            }
                        }
                    }
                }

                if (moduleItem.FixedUpdatable != null)
                {
                    FixedUpdatableManager.Instance.Unregister(moduleItem.FixedUpdatable);
                }

                if (moduleItem.LateUpdatable != null)
                {
                    LateUpdatableManager.Instance.Unregister(moduleItem.LateUpdatable);
                }

                if (moduleItem.Updatable != null)
                {
                    UpdatableManager.Instance.Unregister(moduleItem.Updatable);
                }
            }
        }

        /// <summary>
        /// Adds to the caller's set every current module type that the new scene's list lacks; the
        /// set is not cleared first, so repeated calls accumulate. Example: with A, B, C loaded and
        /// a new scene listing B and D, A and C are added, while D is left for CreateModules on the
        /// next load.
        /// </summary>
        public void GetUnloadModuleByNewScene(int newModuleScene, HashSet<Type> unloadModuleTypes)
        {
            var moduleTypes = moduleRepertory.GetModuleTypes(newModuleScene);

            for (var i = loadingModules.Count - 1; i >= 0; i--)
            {
                var loadingModule = loadingModules[i];
                if (!moduleTypes.Contains(loadingModule.ModuleType))
                {
                    unloadModuleTypes.Add(loadingModule.ModuleType);
                }
            }
        }

        /// <summary>
        /// With no set, runs OnUnload for every loaded module in list order; with a set, only for
        /// listed types that exist and are loaded, in the set's enumeration order. IsLoaded is
        /// cleared even when OnUnload throws, so the next async-load and load steps load the module
        /// again. Items are not removed from either collection.
        /// </summary>
        public void UnloadModules(HashSet<Type> unloadModuleTypes = null)
        {
            if (unloadModuleTypes == null)
            {
                foreach (var moduleItem in loadingModules)
                {
                    // Items created but never loaded, or already unloaded, get no second OnUnload.
                    if (!moduleItem.IsLoaded)
                    {
                        continue;
                    }

                    try
                    {
                        moduleItem.LoadableModule?.OnUnload();
                    }
                    catch (Exception e)
                    {
                        Debug.unityLogger.LogException(e);
                    }

                    moduleItem.IsLoaded = false;
                }
            }
            else
            {
                foreach (var unloadModuleType in unloadModuleTypes)
                {
                    // Types never created, or already disposed, are skipped without error.
                    if (!moduleDict.TryGetValue(unloadModuleType, out var moduleItem))
                    {
                        continue;
                    }

                    if (!moduleItem.IsLoaded)
                    {
                        continue;
                    }

                    try
                    {
                        moduleItem.LoadableModule?.OnUnload();
                    }
                    catch (Exception e)
                    {
                        Debug.unityLogger.LogException(e);
                    }

                    moduleItem.IsLoaded = false;
                }
            }
        }

        /// <summary>
        /// Calls OnStart on each module in list order, then registers the update hooks of its
        /// sub-modules before those of the module itself. OnStart is not wrapped in a try here, so
        /// an exception leaves the later modules unstarted and unregistered. Sub-modules are only
        /// registered with the update managers; this class gives them no OnStart call.
        /// </summary>
        public void StartModules()
        {
            for (var i = 0; i < loadingModules.Count; i++)
            {
                var moduleItem = loadingModules[i];

                moduleItem.StartableModule?.OnStart();

                if (moduleItem.Module is IHoldSubModule moduleHoldSubModule)
                {
                    var subModules = moduleHoldSubModule.SubModules;
                    if (subModules != null)
                    {
                        for (var j = 0; j < subModules.Count; j++)
                        {
                            var subModule = subModules[j];
                            if (subModule is IFixedUpdatable fixedUpdatable)
                            {
                                FixedUpdatableManager.Instance.Register(fixedUpdatable);
                            }

                            if (subModule is ILateUpdatable lateUpdatable)
                            {
                                LateUpdatableManager.Instance.Register(lateUpdatable);
                            }

                            if (subModule is IUpdatable updatable)
                            {
                                UpdatableManager.Instance.Register(updatable);
                            }
                        }
                    }
                }

                if (moduleItem.FixedUpdatable != null)
                {
                    FixedUpdatableManager.Instance.Register(moduleItem.FixedUpdatable);
                }

                if (moduleItem.LateUpdatable != null)
                {
                    LateUpdatableManager.Instance.Register(moduleItem.LateUpdatable);
                }

                if (moduleItem.Updatable != null)
                {
                    UpdatableManager.Instance.Register(moduleItem.Updatable);
                }
            }
        }

        #region LoadAsync

        /// <summary>
        /// Fetches the type list for the scene number, resets the load progress group and runs the
        /// create, async-load and load steps. Types already in the list keep their instance and are
        /// not recreated, so loading a second scene only adds new types, and modules the new scene
        /// lacks stay until removed through GetUnloadModuleByNewScene, UnloadModules and
        /// DisposeModules. progressChanged may be null.
        /// </summary>
        public IEnumerator LoadModulesAsync(int moduleScene, Action<float> progressChanged)
        {
            var moduleTypes = moduleRepertory.GetModuleTypes(moduleScene);

            loadModuleProgressGroup.ResetProgress();

            yield return LoadModule(moduleTypes, progressChanged);
        }

        /// <summary>
        /// Resets archive progress and runs the three archive load passes over the current modules;
        /// with an empty list no hook runs and progress goes straight to 1.0.
        /// </summary>
        public IEnumerator LoadModuleArchiveAsync(Archive archive)
        {
            loadModuleArchiveProgressGroup.ResetProgress();

            yield return LoadModuleArchive(archive);
        }

        #endregion

        #region LoadArchive

        /// <summary>
        /// Runs three passes: OnBeforeLoadArchive, then OnLoadArchive, then OnAfterLoadArchive,
        /// each module followed by its sub-modules implementing the same interface. A pass visits
        /// every module, then waits on the shared ArchiveContext's pending async operations before
        /// the next pass starts, so a module's load hook runs only after every module's before-load
        /// hook and its queued async work.
        /// </summary>
        private IEnumerator LoadModuleArchive(Archive archive)
        {
            stepCompletedModule.Clear();
            moduleLoadAsyncOperation.IsDone = false;

            var archiveContext = new ArchiveContext(archive);

            // Three progress steps per module, one per pass. With 2 modules the handle gets 0/6
            // and 1/6 in pass one, 2/6 and 3/6 in pass two, 4/6 and 5/6 in pass three, and 1.0 at
            // the end.
            var progressCount = loadingModules.Count * 3;

            var index = 0;

            for (var i = 0; i < loadingModules.Count; i++)
            {
                var moduleItem = loadingModules[i];
                // Items with IsArchiveLoaded set run no hooks in any pass but still advance
                // progress and count as complete, so callbacks waiting on them are released.
                if (!moduleItem.IsArchiveLoaded)
                {
                    try
                    {
                        moduleItem.ArchiveBeforeLoadProcessModule?.OnBeforeLoadArchive(archiveContext);
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                    }

                    if (moduleItem.Module is IHoldSubModule moduleHoldSubModule)
                    {
                        var subModules = moduleHoldSubModule.SubModules;
                        if (subModules != null)
                        {
                            for (var j = 0; j < subModules.Count; j++)
                            {
                                var subModule = subModules[j];
                                if (subModule is not IArchiveBeforeLoadProcessModule subArchiveBeforeLoadProcessModule)
                                {
                                    continue;
                                }

                                try
                                {
                                    subArchiveBeforeLoadProcessModule.OnBeforeLoadArchive(archiveContext);
                                }
                                catch (Exception e)
                                {
                                    logger.LogException(e);
                                }
                            }
                        }
                    }
                }

                loadModuleArchiveProgress.ReportProgress((float) index / progressCount);
                index++;

                // Marked complete before callbacks run, so a callback that registers another
                // callback for this type finds the type done and runs the new one immediately.
                stepCompletedModule.Add(loadingModules[i].ModuleType);

                try
                {
                    InvokeLoadingCompletedCallback(loadingModules[i].ModuleType);
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }
            }

            // Waits only when some hook queued async work; otherwise the next pass starts without
            // yielding, in the same frame.
            if (archiveContext.HasAsyncOperate)
            {
                yield return archiveContext.WaitAllAsyncOperate();
            }

            // Callbacks still waiting at this point, on types that never completed this pass, are
            // dropped without running; the next pass starts with no pending callbacks and an empty
            // completed set.
            stepCompletedModule.Clear();
            ClearLoadingCallback();

            for (var i = 0; i < loadingModules.Count; i++)
            {
                var moduleItem = loadingModules[i];
                if (!moduleItem.IsArchiveLoaded)
                {
                    try
                    {
                        moduleItem.ArchiveableModule?.OnLoadArchive(archiveContext);
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                    }

                    if (moduleItem.Module is IHoldSubModule moduleHoldSubModule)
                    {
                        var subModules = moduleHoldSubModule.SubModules;
                        if (subModules != null)
                        {
                            for (var j = 0; j < subModules.Count; j++)
                            {
                                var subModule = subModules[j];
                                if (subModule is not IArchiveableModule archiveableModule)
                                {
                                    continue;
                                }

                                try
                                {
                                    archiveableModule.OnLoadArchive(archiveContext);
                                }
                                catch (Exception e)
                                {
                                    logger.LogException(e);
                                }
                            }
                        }
                    }
                }

                loadModuleArchiveProgress.ReportProgress((float) index / progressCount);
                index++;

                stepCompletedModule.Add(loadingModules[i].ModuleType);
                try
                {
                    InvokeLoadingCompletedCallback(loadingModules[i].ModuleType);
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }
            }

            if (archiveContext.HasAsyncOperate)
            {
                yield return archiveContext.WaitAllAsyncOperate();
            }

            stepCompletedModule.Clear();
            ClearLoadingCallback();

            for (var i = 0; i < loadingModules.Count; i++)
            {
                var moduleItem = loadingModules[i];
                if (!moduleItem.IsArchiveLoaded)
                {
                    try
                    {
                        moduleItem.ArchiveAfterLoadProcessModule?.OnAfterLoadArchive(archiveContext);
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                    }

                    if (moduleItem.Module is IHoldSubModule moduleHoldSubModule)
                    {
                        var subModules = moduleHoldSubModule.SubModules;
                        if (subModules != null)
                        {
                            for (var j = 0; j < subModules.Count; j++)
                            {
                                var subModule = subModules[j];
                                if (subModule is not IArchiveAfterLoadProcessModule archiveAfterLoadProcessModule)
                                {
                                    continue;
                                }

                                try
                                {
                                    archiveAfterLoadProcessModule.OnAfterLoadArchive(archiveContext);
                                }
                                catch (Exception e)
                                {
                                    logger.LogException(e);
                                }
                            }
                        }
                    }
                }

                loadModuleArchiveProgress.ReportProgress((float) index / progressCount);
                index++;

                stepCompletedModule.Add(loadingModules[i].ModuleType);
                try
                {
                    InvokeLoadingCompletedCallback(loadingModules[i].ModuleType);
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }
            }

            if (archiveContext.HasAsyncOperate)
            {
                yield return archiveContext.WaitAllAsyncOperate();
            }

            ClearLoadingCallback();

            // Forced to 1.0 because the last per-module report is (3n-1)/3n, never the full value.
            loadModuleArchiveProgress.ReportProgress(1.0f);
            moduleLoadAsyncOperation.IsDone = true;
        }

        #endregion

        #region LoadModule

        /// <summary>
        /// Runs the three load steps in order, each as a nested coroutine that must finish before
        /// the next starts. So all new modules are created and the list re-sorted before any
        /// OnAsyncLoad, and OnLoad runs only after every module's async load and the shared
        /// context's pending work.
        /// </summary>
        private IEnumerator LoadModule(ICollection<Type> moduleTypes, Action<float> progressChanged)
        {
            isLoadingModule = true;

            stepCompletedModule.Clear();

            // Create
            Log("CreateModules");

            sw.Restart();
            yield return CreateModules(moduleTypes, progressChanged);

            // AsyncLoad
            Log($"AsyncLoadModules {sw.Elapsed:g}");
            yield return AsyncLoadModules();

            // Load
            Log($"LoadModules {sw.Elapsed:g}");
            yield return LoadModules();

            isLoadingModule = false;

            // The only progress push after CreateModules: the async-load and load steps update
            // their handles without calling progressChanged, so the caller sees no intermediate
            // values from them.
            progressChanged?.Invoke(loadModuleProgressGroup.Progress);

            Log($"LoadModuleCompleted {sw.Elapsed:g}");
        }

        /// <summary>
        /// Creates an item for each requested type not already in the list, in request order, calls
        /// OnCreate and marks the type complete for the create step. After all are created, pending
        /// callbacks are dropped and the whole list, older modules included, is re-sorted by the
        /// priorities the repertory reports.
        /// </summary>
        private IEnumerator CreateModules(ICollection<Type> moduleTypes, Action<float> progressChanged)
        {
            var existModuleTypes = new HashSet<Type>(loadingModules.Select(tmp => tmp.ModuleType));
            var newModuleTypes = new List<Type>();

            foreach (var moduleType in moduleTypes)
            {
                if (existModuleTypes.Contains(moduleType))
                {
                    continue;
                }

                newModuleTypes.Add(moduleType);
            }

            // Nothing new: marks the whole load group full and returns early, also skipping the
            // sort, but LoadModule still goes on to the async-load and load steps, which skip
            // hooks for items already loaded.
            if (newModuleTypes.Count <= 0)
            {
                loadModuleProgressGroup.SetFullProgress();
                progressChanged?.Invoke(loadModuleProgressGroup.Progress);
                yield break;
            }

            for (var i = 0; i < newModuleTypes.Count; i++)
            {
                var moduleType = newModuleTypes[i];

                // CreateModuleItem is outside the try, so a type that cannot be constructed or is
                // not an IModule throws out of this coroutine and later types are not created;
                // errors from OnCreate, by contrast, are only logged.
                var moduleItem = CreateModuleItem(moduleType);

                loadingModules.Add(moduleItem);
                moduleDict[moduleType] = moduleItem;

                try
                {
                    moduleItem.InitializableModule?.OnCreate();
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }

                stepCompletedModule.Add(moduleType);
                try
                {
                    InvokeLoadingCompletedCallback(moduleType);
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }

                Log($"Create Module {moduleType.Name} {sw.Elapsed:g}");
            }

            // The create handle gets a single report of 1.0 once every new module exists; there
            // are no per-module increments.
            createModuleProgress.ReportProgress(1.0f);

            progressChanged?.Invoke(loadModuleProgressGroup.Progress);

            ClearLoadingCallback();

            #region SortModules

            // SortModules reports priorities through the callback rather than returning them; if
            // it reports none, the list keeps its current order.
            var modulePriority = new Dictionary<Type, int>();

            moduleRepertory.SortModules(loadingModules.Select(tmp => tmp.ModuleType),
                (type, priority) => { modulePriority[type] = priority; });

            if (modulePriority.Count > 0)
            {
                // Ascending, so a lower priority value comes earlier in every forward pass.
                // Example: A reported as 2 and B as 1 gives the order B, A. List.Sort is not
                // stable, so modules with equal priority may swap places.
                loadingModules.Sort((m1, m2) =>
                    Comparer<int>.Default.Compare(modulePriority[m1.ModuleType], modulePriority[m2.ModuleType]));
            }

            #endregion
        }

        /// <summary>
        /// Per-module record: the instance, its type, and the instance cast once to each lifecycle
        /// interface it implements (null where it does not), so the lifecycle loops test a field
        /// instead of doing a type check each time. IsLoaded and IsArchiveLoaded decide which items
        /// the load passes skip.
        /// </summary>
        private class ModuleItem
        {
            public IModule Module;
            public int Priority;

            public Type ModuleType;

            public IInitializableModule InitializableModule;
            public IStartableModule StartableModule;

            /// <summary>
            /// Set by LoadModules after the module's turn and cleared by UnloadModules;
            /// AsyncLoadModules and LoadModules skip the hooks of items where it is true.
            /// </summary>
            public bool IsLoaded;
            public IAsyncLoadableModule AsyncLoadableModule;
            public ILoadableModule LoadableModule;

            public bool IsArchiveLoaded;
            public IArchiveableModule ArchiveableModule;
            public IArchiveBeforeSaveProcessModule ArchiveBeforeSaveProcessModule;
            public IArchiveAfterSaveProcessModule ArchiveAfterSaveProcessModule;
            public IArchiveBeforeLoadProcessModule ArchiveBeforeLoadProcessModule;
            public IArchiveAfterLoadProcessModule ArchiveAfterLoadProcessModule;

            public IFixedUpdatable FixedUpdatable;
            public ILateUpdatable LateUpdatable;
            public IUpdatable Updatable;
        }

        /// <summary>
        /// Builds the instance through Activator.CreateInstance, which needs a public parameterless
        /// constructor, and casts it to IModule. Each interface test below is independent, so a
        /// module implementing several interfaces fills several fields.
        /// </summary>
        private static ModuleItem CreateModuleItem(Type moduleType)
        {
            var module = (IModule)Activator.CreateInstance(moduleType);

            var result = new ModuleItem();
            result.ModuleType = moduleType;
            result.Module = module;

            if (module is IInitializableModule initializableModule)
            {
                result.InitializableModule = initializableModule;
            }

            if (module is IStartableModule startableModule)
            {
                result.StartableModule = startableModule;
            }

            if (module is IAsyncLoadableModule asyncLoadableModule)
            {
                result.AsyncLoadableModule = asyncLoadableModule;
            }

            if (module is ILoadableModule loadableModule)
            {
                result.LoadableModule = loadableModule;
            }

            if (module is IArchiveableModule archiveableModule)
            {
                result.ArchiveableModule = archiveableModule;
            }

            if (module is IArchiveBeforeLoadProcessModule archiveBeforeLoadProcessModule)
            {
                result.ArchiveBeforeLoadProcessModule = archiveBeforeLoadProcessModule;
            }

            if (module is IArchiveAfterLoadProcessModule archiveAfterLoadProcessModule)
            {
                result.ArchiveAfterLoadProcessModule = archiveAfterLoadProcessModule;
            }

            if (module is IArchiveBeforeSaveProcessModule archiveBeforeSaveProcessModule)
            {
                result.ArchiveBeforeSaveProcessModule = archiveBeforeSaveProcessModule;
            }

            if (module is IArchiveAfterSaveProcessModule archiveAfterSaveProcessModule)
            {
                result.ArchiveAfterSaveProcessModule = archiveAfterSaveProcessModule;
            }


            if (module is IFixedUpdatable fixedUpdatable)
            {
                result.FixedUpdatable = fixedUpdatable;
            }

            if (module is ILateUpdatable lateUpdatable)
            {
                result.LateUpdatable = lateUpdatable;
            }

            if (module is IUpdatable updatable)
            {
                result.Updatable = updatable;
            }

            return result;
        }

        private void Log(string message)
        {
        }

        /// <summary>
        /// Timer behind the Log messages of one LoadModule run; it is restarted at the start of
        /// each run, so the messages show time since that run began.
        /// </summary>
        private readonly Stopwatch sw = new Stopwatch();

        /// <summary>
        /// For each module not yet loaded, runs its OnAsyncLoad and then that of each
        /// async-loadable sub-module, one after another; the loop only moves on when the runner
        /// resumes it from each yield, so these loads do not run side by side. Work a module
        /// registers on the shared AsyncLoadContext instead is awaited once, after all modules.
        /// </summary>
        private IEnumerator AsyncLoadModules()
        {
            stepCompletedModule.Clear();

            var asyncLoadContext = new AsyncLoadContext();

            // One extra step is reserved for the final wait. With 3 modules the reports are 0.25,
            // 0.5 and 0.75, then 1.0 after the wait.
            var progressCount = loadingModules.Count + 1;
            for (var i = 0; i < loadingModules.Count; i++)
            {
                // OnAsyncLoad is called outside any try, unlike most hooks in this class.
                if (!loadingModules[i].IsLoaded)
                {
                    if (loadingModules[i].AsyncLoadableModule != null)
                    {
                        Log($"AsyncLoadModule {loadingModules[i].ModuleType.Name} {sw.Elapsed:g}");
                        yield return loadingModules[i].AsyncLoadableModule.OnAsyncLoad(asyncLoadContext);
                    }

                    if (loadingModules[i].Module is IHoldSubModule moduleHoldSubModule)
                    {
                        var subModules = moduleHoldSubModule.SubModules;
                        if (subModules is {Count: > 0})
                        {
                            foreach (var subModule in subModules)
                            {
                                if (subModule is IAsyncLoadableModule subAsyncLoadableModule)
                                {
                                    Log($"AsyncLoadSubModule {loadingModules[i].ModuleType.Name} {sw.Elapsed:g}");
                                    yield return subAsyncLoadableModule.OnAsyncLoad(asyncLoadContext);
                                }
                            }
                        }
                    }
                }

                // Reported and marked complete even for modules skipped as already loaded, so
                // callbacks waiting on them still fire.
                asyncLoadModuleProgress.ReportProgress((i + 1) * 1.0f / progressCount);
                stepCompletedModule.Add(loadingModules[i].ModuleType);

                try
                {
                    InvokeLoadingCompletedCallback(loadingModules[i].ModuleType);
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }
            }

            if (asyncLoadContext.HasAsyncOperate)
            {
                yield return asyncLoadContext.WaitAllAsyncOperate();
            }

            ClearLoadingCallback();

            asyncLoadModuleProgress.ReportProgress(1.0f);
        }

        /// <summary>
        /// Calls OnLoad for each not-yet-loaded module in list order, all within one frame;
        /// sub-modules get no OnLoad from here. IsLoaded becomes true for every item, including
        /// those without ILoadableModule and those whose OnLoad threw, so a failed OnLoad is not
        /// retried on the next load.
        /// </summary>
        private IEnumerator LoadModules()
        {
            stepCompletedModule.Clear();

            for (var i = 0; i < loadingModules.Count; i++)
            {
                if (!loadingModules[i].IsLoaded && loadingModules[i].LoadableModule != null)
                {
                    Log($"LoadModule {loadingModules[i].ModuleType.Name} {sw.Elapsed:g}");

                    try
                    {
                        loadingModules[i].LoadableModule.OnLoad();
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                    }
                }

                loadingModules[i].IsLoaded = true;

                stepCompletedModule.Add(loadingModules[i].ModuleType);
                try
                {
                    InvokeLoadingCompletedCallback(loadingModules[i].ModuleType);
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }
            }

            loadModuleProgress.ReportProgress(1.0f);

            ClearLoadingCallback();

            // A single yield keeps the step a coroutine for LoadModule; all the work above has
            // already run before it.
            yield return null;
        }

        #endregion

        #region Callback

        /// <summary>
        /// One pending callback. Types holds the module types it still waits for and shrinks as
        /// each completes; the same instance is listed under each of those types in
        /// loadingCallbackDict.
        /// </summary>
        private class CallbackItem
        {
            public HashSet<Type> Types;
            public int Priority;
            public Action callback;
        }

        /// <summary>
        /// Maps a module type to the callbacks still waiting on it; ClearLoadingCallback empties it
        /// at the end of every step, discarding anything not yet fired.
        /// </summary>
        private Dictionary<Type, List<CallbackItem>> loadingCallbackDict = new();

        /// <summary>
        /// Queues the callback to run once every listed type has completed the current loading
        /// step, leaving out types already in stepCompletedModule. If no type was given, or none
        /// remains, it runs immediately on the caller's call. Among callbacks released by the same
        /// type, lower priority values run first. Example: types A and B with A already done stores
        /// an item that waits only on B and fires when B completes.
        /// </summary>
        public void AddLoadingCallback(Action callback, int priority, params Type[] types)
        {
            if (callback == null)
            {
                return;
            }

            if (types == null || types.Length == 0)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }

                return;
            }

            // Allocated only when some type is still pending; as a HashSet it also collapses
            // repeated types.
            HashSet<Type> newTypes = null;

            for (var i = 0; i < types.Length; i++)
            {
                var type = types[i];

                if (stepCompletedModule.Contains(type))
                {
                    continue;
                }

                (newTypes ??= new()).Add(type);
            }

            if (newTypes == null || newTypes.Count <= 0)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }

                return;
            }

            var callbackItem = new CallbackItem();
            callbackItem.Priority = priority;
            callbackItem.callback = callback;
            callbackItem.Types = newTypes;

            // The shared item sits in several lists and fires only from the list of whichever of
            // its types completes last.
            foreach (var type in newTypes)
            {
                if (!loadingCallbackDict.TryGetValue(type, out var callbackItems))
                {
                    callbackItems = new();
                    loadingCallbackDict[type] = callbackItems;
                }

                callbackItems.Add(callbackItem);
            }
        }

        private void ClearLoadingCallback()
        {
            loadingCallbackDict.Clear();
        }

        /// <summary>
        /// Releases callbacks when the type finishes a step: removes the type from each waiting
        /// item and collects the items left waiting on nothing. The type's list is then dropped,
        /// and the collected callbacks run in ascending priority; OrderBy is stable, so equal
        /// priorities keep registration order. Each callback's exception is logged without stopping
        /// the rest.
        /// </summary>
        private void InvokeLoadingCompletedCallback(Type type)
        {
            if (!loadingCallbackDict.ContainsKey(type))
            {
                return;
            }

            var callbackItems = loadingCallbackDict[type];

            List<CallbackItem> callbackItemCache = null;

            for (var i = 0; i < callbackItems.Count; i++)
            {
                var callbackItem = callbackItems[i];

                // Items still waiting on other types stay registered under those types; this list
                // itself is dropped below.
                callbackItem.Types.Remove(type);

                if (callbackItem.Types.Count <= 0)
                {
                    (callbackItemCache ??= new()).Add(callbackItem);
                    // Stepping back keeps the index on the element that shifted into this slot.
                    callbackItems.RemoveAt(i);
                    i--;
                }
            }

            // Removed before the callbacks run, so a callback that adds another for this type is
            // not stored here; the type is already in stepCompletedModule and the new callback
            // runs at once.
            loadingCallbackDict.Remove(type);

            if (callbackItemCache == null)
            {
                return;
            }

            foreach (var callbackItem in callbackItemCache.OrderBy(tmp => tmp.Priority))
            {
                try
                {
                    callbackItem.callback();
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }
            }
        }

        #endregion

        /// <summary>
        /// Invokes the action on each top-level module implementing TInterface, in list order;
        /// sub-modules are not visited. Each call's exception, including the one a null action
        /// raises, is logged and the loop continues.
        /// </summary>
        public void ExecuteInterface<TInterface>(Action<TInterface> action)
        {
            for (var i = 0; i < loadingModules.Count; i++)
            {
                if (loadingModules[i].Module is TInterface tInterface)
                {
                    try
                    {
                        action.Invoke(tInterface);
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Lazy: modules are tested only as the caller enumerates. The index loop means a list
        /// change during enumeration does not throw but can skip or repeat entries.
        /// </summary>
        public IEnumerable<T> GetModules<T>()
        {
            for (var i = 0; i < loadingModules.Count; i++)
            {
                if (loadingModules[i].Module is T result)
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// For each module, yields its matching sub-modules first and then the module itself, so a
        /// holder comes after its own sub-modules.
        /// </summary>
        public IEnumerable<T> GetModulesAndSubModules<T>()
        {
            for (var i = 0; i < loadingModules.Count; i++)
            {
                var module = loadingModules[i].Module;

                if (module is IHoldSubModule holdSubModule && holdSubModule.SubModules != null)
                {
                    for (var j = 0; j < holdSubModule.SubModules.Count; j++)
                    {
                        var subModule = holdSubModule.SubModules[j];
                        {
                            if (subModule is T result)
                            {
                                yield return result;
                            }
                        }
                    }
                }

                if (loadingModules[i].Module is T result1)
                {
                    yield return result1;
                }
            }
        }

        /// <summary>
        /// Same as ExecuteInterface but from the last module to the first, the reverse of the order
        /// used for start and load.
        /// </summary>
        public void ExecuteInterfaceReverse<TInterface>(Action<TInterface> action)
        {
            for (var i = loadingModules.Count - 1; i >= 0; i--)
            {
                if (loadingModules[i].Module is TInterface tInterface)
                {
                    try
                    {
                        action.Invoke(tInterface);
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the archive, then runs three complete passes over the selected modules:
        /// OnBeforeSaveArchive, OnSaveArchive, OnAfterSaveArchive, each module followed by its
        /// sub-modules implementing the same interface. Everything runs synchronously on one
        /// ArchiveContext and nothing waits on async work. With saveModuleTypes null every module
        /// is saved; otherwise only the listed types, and IsLoaded is not checked.
        /// </summary>
        public void SaveModuleArchive(Archive archive, HashSet<Type> saveModuleTypes = null)
        {
            if (archive != null)
            {
                // Clearing first means the archive holds only what this call writes, so data of
                // modules left out by saveModuleTypes is not kept.
                archive.ClearData();
            }

            var archiveContext = new ArchiveContext(archive);

            for (var i = 0; i < loadingModules.Count; i++)
            {
                var moduleItem = loadingModules[i];

                if (saveModuleTypes != null && !saveModuleTypes.Contains(moduleItem.ModuleType))
                {
                    continue;
                }

                try
                {
                    moduleItem.ArchiveBeforeSaveProcessModule?.OnBeforeSaveArchive(archiveContext);
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }

                if (moduleItem.Module is IHoldSubModule moduleHoldSubModule)
                {
                    var subModules = moduleHoldSubModule.SubModules;
                    if (subModules != null)
                    {
                        for (var j = 0; j < subModules.Count; j++)
                        {
                            var subModule = subModules[j];
                            if (subModule is not IArchiveBeforeSaveProcessModule subArchiveBeforeSaveProcessModule)
                            {
                                continue;
                            }

                            try
                            {
                                subArchiveBeforeSaveProcessModule.OnBeforeSaveArchive(archiveContext);
                            }
                            catch (Exception e)
                            {
                                logger.LogException(e);
                            }
                        }
                    }
                }
            }

            for (var i = 0; i < loadingModules.Count; i++)
            {
                var moduleItem = loadingModules[i];

                if (saveModuleTypes != null && !saveModuleTypes.Contains(moduleItem.ModuleType))
                {
                    continue;
                }

                try
                {
                    moduleItem.ArchiveableModule?.OnSaveArchive(archiveContext);
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }

                if (moduleItem.Module is IHoldSubModule moduleHoldSubModule)
                {
                    var subModules = moduleHoldSubModule.SubModules;
                    if (subModules != null)
                    {
                        for (var j = 0; j < subModules.Count; j++)
                        {
                            var subModule = subModules[j];
                            if (subModule is not IArchiveableModule archiveableModule)
                            {
                                continue;
                            }

                            try
                            {
                                archiveableModule.OnSaveArchive(archiveContext);
                            }
                            catch (Exception e)
                            {
                                logger.LogException(e);
                            }
                        }
                    }
                }
            }

            for (var i = 0; i < loadingModules.Count; i++)
            {
                var moduleItem = loadingModules[i];

                if (saveModuleTypes != null && !saveModuleTypes.Contains(moduleItem.ModuleType))
                {
                    continue;
                }

                try
                {
                    moduleItem.ArchiveAfterSaveProcessModule?.OnAfterSaveArchive(archiveContext);
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }

                if (moduleItem.Module is IHoldSubModule moduleHoldSubModule)
                {
                    var subModules = moduleHoldSubModule.SubModules;
                    if (subModules != null)
                    {
                        for (var j = 0; j < subModules.Count; j++)
                        {
                            var subModule = subModules[j];
                            if (subModule is not IArchiveAfterSaveProcessModule archiveAfterSaveProcessModule)
                            {
                                continue;
                            }

                            try
                            {
                                archiveAfterSaveProcessModule.OnAfterSaveArchive(archiveContext);
                            }
                            catch (Exception e)
                            {
                                logger.LogException(e);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the list backwards, the reverse of run order, calling OnDispose and removing each
        /// selected item from both collections; going backwards keeps RemoveAt from shifting items
        /// not yet visited. It does not call OnStop or OnUnload or unregister update hooks; those
        /// are left to StopModules and UnloadModules. With a null set every module is disposed.
        /// </summary>
        public void DisposeModules(HashSet<Type> disposeModuleTypes = null)
        {
            for (var i = loadingModules.Count - 1; i >= 0; i--)
            {
                var moduleItem = loadingModules[i];

                if (disposeModuleTypes != null && !disposeModuleTypes.Contains(moduleItem.ModuleType))
                {
                    continue;
                }

                if (moduleItem.InitializableModule != null)
                {
                    try
                    {
                        moduleItem.InitializableModule.OnDispose();
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                    }
                }

                moduleDict.Remove(moduleItem.ModuleType);
                loadingModules.RemoveAt(i);
            }
        }

        /// <summary>
        /// Exact-type lookup that returns null for a type never created or already disposed; a null
        /// moduleType makes the dictionary throw ArgumentNullException.
        /// </summary>
        public IModule GetModuleByType(Type moduleType)
        {
            if (!moduleDict.TryGetValue(moduleType, out var moduleItem))
            {
                return null;
            }

            return moduleItem.Module;
        }

        /// <summary>
        /// Looks up typeof(T) itself, so T has to be the concrete module type; asking for an
        /// interface or base type returns the default even when a module implements it, which
        /// GetModules handles instead.
        /// </summary>
        public T GetModule<T>() where T : IModule
        {
            return (T) GetModuleByType(typeof(T));
        }
    }
}
