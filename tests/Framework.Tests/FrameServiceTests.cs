/*
 * Drives the per-frame services through the simulated PlayerLoop, logs what they do as strings and
 * compares the log with the expected order. Covered are the update, late-update and fixed-update
 * managers, TimerManager frame, time and scope rules, CoroutineManager, AsyncOperate completion,
 * ProgressGroup weighting, the singleton bases and the MonoProxy helpers. CaptureLog returns what
 * was logged while its action ran, so exceptions the services catch and log can be checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrameworkNs;
using FrameworkNs.UtilitiesNs;
using UnityEngine;
using Xunit;

namespace Framework.Tests
{
    public class FrameServiceTests : TestBase
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this log starts empty every time.
        /// </summary>
        private readonly List<string> log = new List<string>();

        [Fact]
        public void FrameManagersTickWhatIsRegisteredFromTheNextTick()
        {
            var ticker = new Ticker(log, "a");
            var kept = new Ticker(log, "b");
            var dropped = new Ticker(log, "dropped");
            Action<float> callback = dt => log.Add($"callback {dt}");
            void Register(Ticker t)
            {
                UpdatableManager.Instance.Register(t);
                LateUpdatableManager.Instance.Register(t);
                FixedUpdatableManager.Instance.Register(t);
            }
            void Unregister(Ticker t)
            {
                UpdatableManager.Instance.Unregister(t);
                LateUpdatableManager.Instance.Unregister(t);
                FixedUpdatableManager.Instance.Unregister(t);
            }
            Register(ticker);
            Register(kept);
            Register(dropped);
            UpdatableManager.Instance.AddUpdateCallback(callback);
            // Unregistered before any frame runs, "dropped" never ticks.
            Unregister(dropped);
            // Update and late update receive this delta; the expected log shows the fixed tick
            // getting 0.02 instead.
            PlayerLoop.FrameDeltaTime = 0.25f;

            // Within a frame the expected order is fixed, then update followed by the update
            // callback, then late.
            RunFrames(1);
            Unregister(ticker);
            UpdatableManager.Instance.RemoveUpdateCallback(callback);
            // Unregistering and registering again between frames leaves "b" ticking, while "a" and
            // the callback are gone.
            Unregister(kept);
            Register(kept);
            RunFrames(1);

            Assert.Equal(new[]
            {
                "fixed a 0.02", "fixed b 0.02", "update a 0.25", "update b 0.25", "callback 0.25", "late a 0.25", "late b 0.25",
                "fixed b 0.02", "update b 0.25", "late b 0.25",
            }, log);
        }

        [Fact]
        public void RegisteringWhileTickingWaitsForTheNextTickAndAFailureDoesNotStopTheOthers()
        {
            var late = new Ticker(log, "late");
            // This ticker registers another one during its own update and then throws.
            var first = new Ticker(log, "first") { OnTick = () => { UpdatableManager.Instance.Register(late); throw new InvalidOperationException("tick failed"); } };
            UpdatableManager.Instance.Register(first);
            UpdatableManager.Instance.Register(new Ticker(log, "second"));

            // The exception is logged and "second" still ticks, but "late" waits for the next
            // frame although it was registered mid-tick.
            var output = CaptureLog(() => RunFrames(1));
            // From now on "first" removes itself while ticking: it ticks in the second frame and
            // is gone in the third.
            first.OnTick = () => UpdatableManager.Instance.Unregister(first);
            RunFrames(2);

            Assert.Contains("tick failed", output);
            // Each entry is cut at its last space, removing the delta so that only kind and name
            // are compared.
            Assert.Equal(new[] { "update first", "update second", "update first", "update second", "update late", "update second", "update late" },
                log.ConvertAll(l => l.Substring(0, l.LastIndexOf(' '))));
        }

        [Fact]
        public void TimersCallBackOnTheirFrames()
        {
            var timers = Singleton<TimerManager>.Instance;
            PlayerLoop.FrameDeltaTime = 0.25f;
            // Both calls are queued before frame 1, so both run in it.
            timers.AddNextFrameCall(() => log.Add($"next {Time.frameCount}"));
            timers.AddEndFrameCall(() => log.Add($"end of frame {Time.frameCount}"));
            ((Action)(() => log.Add($"delayed frame {Time.frameCount}"))).DelayFrameCall(3);
            ((Action)(() => log.Add($"delayed {Time.frameCount}"))).DelayCall(0.5f, TimeMode.ScaleTime);
            // With 0.25 s frames, 0.75 s of unscaled time has passed by frame 3.
            timers.AddDelayCall(0.75f, TimeMode.UnscaleTime, () => log.Add($"unscaled {Time.frameCount}"));
            // Triggers in frames 1, 3 and 5 fit a first call after 0.25 s, repeats every 0.5 s and
            // three triggers in all, run in late update.
            timers.AddTimer(0.25f, 0.5f, 3, args => log.Add($"late #{args.TriggerCount} {Time.frameCount}"), TimeMode.ScaleTime, UpdateMode.LateUpdate);
            timers.AddTimer(0.02f, 2, args => log.Add($"fixed #{args.TriggerCount} {Time.frameCount}"), TimeMode.ScaleTime, UpdateMode.FixedUpdate);

            RunFrames(6);

            // Within frame 1 the expected order is fixed timers, next-frame calls, late timers,
            // then end-of-frame calls.
            Assert.Equal(new[]
            {
                "fixed #1 1", "next 1", "late #1 1", "end of frame 1", "fixed #2 2", "delayed 2", "unscaled 3", "delayed frame 3",
                "late #2 3", "late #3 5",
            }, log);
        }

        [Fact]
        public void TimersRepeatAsToldAndAreRemovedByIdOrScope()
        {
            var timers = Singleton<TimerManager>.Instance;
            PlayerLoop.FrameDeltaTime = 0.25f;
            // This timer has finished after the first frame, so removing it later returns false.
            var once = timers.AddTimer(0.25f, 0, _ => log.Add("once"));
            var forever = timers.AddTimer(0.25f, -1, _ => log.Add("forever"));
            var byRef = timers.AddSampleTimer(0.25f, -1, () => log.Add("by ref"));
            // A timer that throws each time: the failure is logged and not passed on.
            timers.AddTimer(0.25f, -1, _ => throw new InvalidOperationException("timer failed"), TimerScope.Scene);
            timers.AddNextFrameCall(() => log.Add("scene frame call"), TimerScope.Scene);
            timers.AddSampleTimer(0.25f, -1, () => log.Add("scene"), TimerScope.Scene);

            var output = CaptureLog(() => RunFrames(1));
            Assert.Contains("timer failed", output);
            Assert.False(timers.RemoveTimer(once));
            Assert.True(timers.RemoveTimer(forever));
            // Removing an id a second time returns false.
            Assert.False(timers.RemoveTimer(forever));
            // The ref form also sets the caller's id to 0.
            Assert.True(timers.TryRemoveTimer(ref byRef));
            Assert.Equal(0, byRef);
            timers.AddNextFrameCall(() => log.Add("scene frame call 2"), TimerScope.Scene);
            // Three scene entries remain: the throwing timer, the "scene" timer and the second
            // frame call; the first frame call already ran.
            Assert.Equal(3, timers.RemoveTimerByScope(TimerScope.Scene));
            // A null callback is refused with the id -1.
            Assert.Equal(-1, timers.AddTimer(1f, 1, null));
            Assert.True(timers.RemoveTimer(timers.AddDelayFrameCall(2, () => log.Add("frame call"))));
            var endFrameCall = timers.AddEndFrameCall(() => log.Add("end frame call"));
            Assert.True(timers.TryRemoveTimer(ref endFrameCall));
            log.Clear();
            RunFrames(2);

            // Every pending entry was removed, so two more frames log nothing.
            Assert.Empty(log);
            // A zero interval with a count of 2 fires twice across three frames and no more.
            timers.AddTimer(0f, 2, _ => log.Add("zero"));
            RunFrames(3);
            Assert.Equal(new[] { "zero", "zero" }, log);
        }

        [Fact]
        public void CoroutineManagerRunsRoutinesThatCanBeWaitedForAndStopped()
        {
            var coroutines = Singleton<CoroutineManager>.Instance;
            // Outer yields a nested enumerator, which runs to its end before Outer continues.
            var operate = coroutines.StartCoroutine(Outer());
            var stopped = coroutines.StartCoroutine(Count("stopped", 10));

            RunFrames(1);
            coroutines.StopCoroutine(stopped);
            // RunCoroutine drives Wait until the handle it yields is done, so "waited" follows
            // "outer end".
            RunCoroutine(Wait(operate));

            Assert.Equal(new[] { "run 0", "stopped 0", "run 1", "stopped 1", "run end", "outer end", "waited" }, log);
            Assert.True(operate.IsDone);
            // A null routine gives null instead of a handle.
            Assert.Null(coroutines.StartCoroutine(null));

            var reset = coroutines.StartCoroutine(Count("reset", 10));
            ((IEnumerator)reset).Reset();
            RunFrames(1);
            Assert.True(reset.IsDone);
            Assert.Equal("reset 0", log[^1]);
        }

        [Fact]
        public void AsyncOperatesReportProgressDataAndCompletionOnce()
        {
            var operate = new AsyncOperate<string>();
            var canceled = new AsyncOperate();
            var completed = new List<AsyncOperate>();
            operate.OnCompleted += completed.Add;
            canceled.OnCompleted += completed.Add;
            operate.StartAsync();
            canceled.StartAsync();

            // Setting progress does not complete the operate.
            operate.SetProgress(0.5f);
            RunFrames(1);
            Assert.Empty(completed);
            Assert.Equal(0.5f, operate.Progress);

            // The true argument also completes the operate, after which Progress reads 1.
            operate.SetData("data", true);
            canceled.Cancel();
            RunFrames(2);
            // Each handler fires once, in completion order; the count check guards against a
            // repeat.
            Assert.Equal(new[] { operate, canceled }, completed);
            Assert.True(operate.IsDone && canceled.IsDone && canceled.IsCancel);
            Assert.Equal(2, completed.Count);
            Assert.Equal("data", operate.Data);
            Assert.Equal(1f, operate.Progress);

            var waited = new AsyncOperate();
            var due = Time.frameCount + 3;
            // The operate completes three frames later, and the coroutine waiting on it ends on
            // that very frame.
            Singleton<TimerManager>.Instance.AddDelayFrameCall(3, waited.SetCompleted);
            RunCoroutine(Wait(waited));
            Assert.Equal(due, Time.frameCount);
            Assert.Equal(new[] { "waited" }, log);
        }

        [Fact]
        public void ProgressGroupWeighsItsHandles()
        {
            var group = new ProgressGroup();
            // An empty group reports full progress.
            Assert.Equal(1f, group.Progress);
            // The weights are 1 and 3, so the total weight is 4.
            var light = new ProgressGroup.Handle(group, 1);
            var heavy = new ProgressGroup.Handle("heavy");
            heavy.SetGroup(group, 3f);

            light.ReportProgress(1f);
            // Light complete: 1 × 1 / 4 = 0.25.
            Assert.Equal(0.25f, group.Progress);
            heavy.ReportProgress(0.5f);
            // Heavy at half: (1 × 1 + 3 × 0.5) / 4 = 2.5 / 4 = 0.625.
            Assert.Equal(0.625f, group.Progress);
            group.ResetProgress();
            Assert.Equal(0f, group.Progress);
            group.SetFullProgress();
            Assert.Equal(1f, group.Progress);
            heavy.SetGroup(null);
            light.Reset();
            Assert.Equal(0f, group.Progress);
        }

        [Fact]
        public void SingletonsAreMadeOnceAndKeptUnderTheSingletonRoot()
        {
            var service = Singleton<GameService>.Instance;
            Assert.Same(service, Singleton<GameService>.Instance);
            // OnCreateInstance runs on first access; RemoveInstance runs OnRemoveInstance and
            // clears HasInstance.
            Assert.Equal(1, GameService.Created);
            Singleton<GameService>.RemoveInstance();
            Assert.False(Singleton<GameService>.HasInstance);
            Assert.Equal(0, GameService.Created);

            var behaviour = GameBehaviour.Instance;
            Assert.Same(behaviour, GameBehaviour.Instance);
            Assert.Equal("[Singleton]", behaviour.transform.parent.name);
            Assert.True(behaviour.Created);
            // A second component of the same type logs a duplicate warning and does not replace
            // the instance.
            var output = CaptureLog(() => new GameObject("Second").AddComponent<GameBehaviour>());
            Assert.Contains("有重复实例被创建-GameBehaviour", output);
            Assert.Same(behaviour, GameBehaviour.Instance);
            GameBehaviour.RemoveInstance();
            // Unity destroys objects at a later point, so a frame must pass before the object
            // compares as destroyed.
            RunFrames(1);
            Assert.False(behaviour);
            Assert.False(behaviour.Created);

            var mono = SingletonMonoObject<GameMono>.Instance;
            Assert.Same(mono, SingletonMonoObject<GameMono>.Instance);
            // SingletonMonoObject wraps a plain MonoBehaviour and parents it under
            // SingletonManager.Root.
            Assert.Same(SingletonManager.Root, mono.transform.parent);
            SingletonMonoObject<GameMono>.RemoveInstance();
            RunFrames(1);
            Assert.False(mono);
            // Accessing Instance after removal builds a new object.
            Assert.NotSame(mono, SingletonMonoObject<GameMono>.Instance);
        }

        [Fact]
        public void MonoProxiesRaiseTheEngineMessagesAndAreReusedAndDestroyed()
        {
            var owner = new object();
            MonoProxy proxy = null;
            MonoProxy again = null;
            // With the same owner, CreateSingleton hands the existing proxy to the second ref.
            MonoProxyUtil.CreateSingleton(owner, ref proxy);
            MonoProxyUtil.CreateSingleton(owner, ref again);
            Assert.Same(proxy, again);
            // The name comes from the owner's type, and the proxy sits under a "[Proxy]" parent.
            Assert.Equal("Object [Proxy]", proxy.name);
            Assert.Equal("[Proxy]", proxy.transform.parent.name);
            proxy.OnUpdate += () => log.Add("update");
            proxy.OnLateUpdate += () => log.Add("late");
            proxy.OnFixedUpdate += () => log.Add("fixed");
            proxy.OnAppFocus += focus => log.Add($"focus {focus}");
            proxy.OnAppPause += pause => log.Add($"pause {pause}");
            proxy.OnObjectDestroy += () => log.Add("destroyed");

            RunFrames(1);
            PlayerLoop.SetApplicationFocus(false);
            PlayerLoop.SetApplicationPause(true);
            // The expected log has no second update and no "destroyed", so after DestroySingleton
            // this proxy raises nothing more.
            MonoProxyUtil.DestroySingleton(owner);
            RunFrames(1);
            Assert.Equal(new[] { "fixed", "update", "late", "focus False", "pause True" }, log);
            Assert.False(proxy);

            MonoProxy other = null;
            MonoProxyUtil.Create("Other", ref other);
            other.OnAppQuit += () => log.Add("quit");
            other.OnObjectDestroy += () => log.Add("destroyed");
            MonoProxy third = null;
            MonoProxyUtil.Create(owner, ref third);
            Assert.Equal("Object_Proxy", third.name);
            // Destroy also clears the caller's reference.
            MonoProxyUtil.Destroy(ref third);
            Assert.Null(third);
            PlayerLoop.Quit();
            // Quit raises OnAppQuit before OnObjectDestroy on the remaining proxy, logged after
            // the first proxy's five entries.
            Assert.Equal(new[] { "quit", "destroyed" }, log.GetRange(5, 2));
        }

        /// <summary>
        /// Logs one entry per frame for the given number of frames, then an end entry.
        /// </summary>
        private IEnumerator Count(string name, int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                log.Add($"{name} {i}");
                yield return null;
            }

            log.Add($"{name} end");
        }

        private IEnumerator Outer()
        {
            yield return Count("run", 2);
            log.Add("outer end");
        }

        /// <summary>
        /// Yields the given enumerator so the runner waits for it, then logs "waited"; used with
        /// coroutine handles and with AsyncOperate.
        /// </summary>
        private IEnumerator Wait(IEnumerator operate)
        {
            yield return operate;
            log.Add("waited");
        }

        /// <summary>
        /// Logs each tick with its kind, name and delta; OnTick lets a test act from inside update.
        /// </summary>
        private class Ticker : IUpdatable, ILateUpdatable, IFixedUpdatable
        {
            private readonly List<string> log;
            private readonly string name;
            public Action OnTick;

            public Ticker(List<string> log, string name)
            {
                this.log = log;
                this.name = name;
            }

            public void OnUpdate(float dt)
            {
                log.Add($"update {name} {dt}");
                OnTick?.Invoke();
            }

            public void OnLateUpdate(float dt) => log.Add($"late {name} {dt}");
            public void OnFixedUpdate(float dt) => log.Add($"fixed {name} {dt}");
        }

        private class GameService : Singleton<GameService>
        {
            /// <summary>
            /// Static, so the count is shared by every test that uses this type.
            /// </summary>
            public static int Created;
            protected override void OnCreateInstance() => Created++;
            protected override void OnRemoveInstance() => Created--;
        }

        private class GameBehaviour : SingletonMonoBehaviour<GameBehaviour>
        {
            public bool Created;
            protected override void OnCreateInstance() => Created = true;
            protected override void OnRemoveInstance() => Created = false;
        }

        private class GameMono : MonoBehaviour
        {
        }
    }
}
