using System;
using System.Collections;
using System.IO;
using FrameworkNs;
using FrameworkNs.IoC;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Framework.Tests
{
    /// <summary>
    /// Each test starts on a fresh engine stand-in (no objects, frame 0) and its own persistent data folder.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        /// <summary>
        /// Unity's persistentDataPath never changes while the game runs (the setting loader keeps it): one folder
        /// for the whole run, emptied for each test.
        /// </summary>
        private static readonly string PersistentDataPath = Path.Combine(Path.GetTempPath(), "framework-tests", "persistent-" + Environment.ProcessId);

        protected readonly string TempDir;

        protected TestBase()
        {
            ResetEngine();
            TempDir = Path.Combine(Path.GetTempPath(), "framework-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(TempDir);
            if (Directory.Exists(PersistentDataPath))
            {
                Directory.Delete(PersistentDataPath, true);
            }

            Directory.CreateDirectory(PersistentDataPath);
            Application.persistentDataPath = PersistentDataPath;
        }

        public virtual void Dispose()
        {
            FrameworkNs.Framework.Dispose();
            ResetEngine();
            try
            {
                Directory.Delete(TempDir, true);
                Directory.Delete(PersistentDataPath, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The framework's frame services are static singletons that hold engine objects: drop them with the objects.
        /// </summary>
        private static void ResetEngine()
        {
            UpdatableManager.RemoveInstance();
            LateUpdatableManager.RemoveInstance();
            FixedUpdatableManager.RemoveInstance();
            TimerManager.RemoveInstance();
            CoroutineManager.RemoveInstance();
            PlayerLoop.Reset();
        }

        /// <summary>
        /// Starts the framework as the host does: RuntimeSetup's OnSetup calls InitServiceContainer and Init.
        /// </summary>
        protected static RuntimeSetup StartFramework(Action<IServiceContainerBuilder> onBuild = null)
        {
            var go = new GameObject("RuntimeSetup");
            go.SetActive(false);
            var setup = go.AddComponent<RuntimeSetup>();
            setup.OnSetup = new UnityEvent();
            setup.OnSetup.AddListener(() =>
            {
                FrameworkNs.Framework.InitServiceContainer(onBuild);
                FrameworkNs.Framework.Init();
            });
            go.SetActive(true);
            return setup;
        }

        protected static void RunFrames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                PlayerLoop.RunFrame();
            }
        }

        /// <summary>
        /// Runs a routine as a coroutine on the player loop until it ends.
        /// </summary>
        protected static void RunCoroutine(IEnumerator routine, int maxFrames = 1000)
        {
            var done = false;
            var host = new GameObject("CoroutineHost").AddComponent<CoroutineHost>();
            host.StartCoroutine(Wrap(routine, () => done = true));
            for (var i = 0; !done && i < maxFrames; i++)
            {
                PlayerLoop.RunFrame();
            }

            Assert.True(done, "the coroutine did not end");
        }

        /// <summary>
        /// What the engine's Debug writes (to the console's error stream) while the action runs.
        /// </summary>
        protected static string CaptureLog(Action action)
        {
            var previous = Console.Error;
            var writer = new StringWriter();
            Console.SetError(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(previous);
            }

            return writer.ToString();
        }

        private static IEnumerator Wrap(IEnumerator routine, Action onDone)
        {
            yield return routine;
            onDone();
        }

        private class CoroutineHost : MonoBehaviour
        {
        }
    }
}
