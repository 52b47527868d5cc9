/*
 * Singleton scheduler for frame-based and time-based callbacks, driven by a hidden MonoBehaviour
 * that forwards Unity's Update, LateUpdate and FixedUpdate. Each Add method takes a pooled timer
 * object, gives it a new id, puts it in the list for its update loop and records the id in
 * timerIds; callers use the returned id to cancel. Cancelling only marks the id in
 * toRemoveTimerIds, and the timer is removed and pooled on the next pass over its list, so no list
 * is changed while it is being walked. End-of-frame calls run from a coroutine started on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrameworkNs.ManagerNs;
using FrameworkNs.PoolNs;
using UnityEngine;

namespace FrameworkNs
{
    public class TimerManager : Singleton<TimerManager>, IManager
    {
        // 计时器池
        private static readonly WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
        /// <summary>
        /// Finished or cancelled timers return to these pools through Recycle, and later Add calls
        /// reuse them with new ids.
        /// </summary>
        private static ObjectPool<FrameTimer> frameTimerPool = new ObjectPool<FrameTimer>(() => new FrameTimer());
        private static ObjectPool<Timer> timerPool = new ObjectPool<Timer>(() => new Timer());

        private Mono mono;

        #region Timer

        // 组件编号
        private int timerIdNumber = 1;

        // 所有计时器
        private HashSet<int> timerIds = new HashSet<int>();

        // 需要删除的计时器
        private HashSet<int> toRemoveTimerIds = new HashSet<int>();

        /// <summary>
        /// One list per trigger point: the update and frame lists run in Update, end-frame in the
        /// coroutine, fixed in FixedUpdate and late in LateUpdate.
        /// </summary>
        private List<ITimer> updateTimer = new List<ITimer>();
        private List<ITimer> frameTimer = new List<ITimer>();
        private List<ITimer> endFrameTimer = new List<ITimer>();
        private List<ITimer> fixedUpdateTimer = new List<ITimer>();
        private List<ITimer> lateUpdateTimer = new List<ITimer>();
        /// <summary>
        /// Non-null while an end-of-frame coroutine is pending, so several AddEndFrameCall calls in
        /// one frame share one coroutine.
        /// </summary>
        private Coroutine endFrameCallCoroutine;

        /// <summary>
        /// Fires on the first Update pass whose frame count has reached the next frame.
        /// </summary>
        public int AddNextFrameCall(Action callback, TimerScope timerScope = TimerScope.Game)
        {
            return AddFrameCall(Time.frameCount + 1, callback, timerScope);
        }

        /// <summary>
        /// TriggerFrame 0 means the frame check always passes, so the callback runs at the next end
        /// of frame; a null callback returns -1 before any timer is taken.
        /// </summary>
        public int AddEndFrameCall(Action callback, TimerScope timerScope = TimerScope.Game)
        {
            if (callback == null)
                return -1;

            var timerId = timerIdNumber++;
            var timer = frameTimerPool.TakeOne();
            timer.Id = timerId;
            timer.TimerScope = timerScope;
            timer.TriggerFrame = 0;
            timer.Callback = callback;
            endFrameTimer.Add(timer);
            timerIds.Add(timerId);
            
            if (endFrameCallCoroutine == null)
                endFrameCallCoroutine = mono.StartCoroutine(EndFrameCall());

            return timerId;
        }

        private IEnumerator EndFrameCall()
        {
            yield return waitForEndOfFrame;
            // Cleared before the callbacks run, so a callback that adds another end-frame call
            // starts a fresh coroutine for the following end of frame.
            endFrameCallCoroutine = null;
            // The delta times are 0 because frame timers ignore them.
            UpdateTimer(0, 0, endFrameTimer);
        }

        /// <summary>
        /// With a delay of 0 or less the trigger frame has already been reached, so the callback
        /// runs on the next Update pass over the frame list.
        /// </summary>
        public int AddDelayFrameCall(int delayFrameCount, Action callback, TimerScope timerScope = TimerScope.Game)
        {
            return AddFrameCall(Time.frameCount + delayFrameCount, callback, timerScope);
        }

        /// <summary>
        /// Ids start at 1 and only increase, so 0 and -1 never name a timer.
        /// </summary>
        private int AddFrameCall(int frameCount, Action callback, TimerScope timerScope = TimerScope.Game)
        {
            if (callback == null)
                return -1;

            var timerId = timerIdNumber++;
            var timer = frameTimerPool.TakeOne();
            timer.Id = timerId;
            timer.TimerScope = timerScope;
            timer.TriggerFrame = frameCount;
            timer.Callback = callback;
            frameTimer.Add(timer);
            timerIds.Add(timerId);
            return timerId;
        }

        /// <summary>
        /// A repeat count of 0 makes the timer fire once and finish; the wrapper skips a null
        /// callback.
        /// </summary>
        public int AddDelayCall(float delayTime, TimeMode timeMode, Action callback, TimerScope timerScope = TimerScope.Game)
        {
            return AddTimer(delayTime, delayTime, 0, _ => { callback?.Invoke(); }, timeMode, UpdateMode.Update, timerScope);
        }

        /// <summary>
        /// Always uses scaled time and the Update loop.
        /// </summary>
        public int AddSampleTimer(float intervals, int repeatCount, Action callback, TimerScope timerScope = TimerScope.Game)
        {
            return AddTimer(intervals, intervals, repeatCount, _ => { callback?.Invoke(); }, TimeMode.ScaleTime, UpdateMode.Update, timerScope);
        }

        public int AddTimer(float intervals, int repeatCount, TimerCallback onTimerCallback, TimerScope timerScope = TimerScope.Game)
        {
            return AddTimer(intervals, intervals, repeatCount, onTimerCallback, TimeMode.ScaleTime, UpdateMode.Update, timerScope);
        }

        public int AddTimer(float intervals,
            int repeatCount,
            TimerCallback onTimerCallback,
            TimeMode timeMode,
            UpdateMode updateMode,
            TimerScope timerScope = TimerScope.Game)
        {
            return AddTimer(intervals, intervals, repeatCount, onTimerCallback, timeMode, updateMode, timerScope);
        }

        /// <summary>
        /// firstCallTime is the wait before the first trigger and intervals the wait between later
        /// ones; a negative repeatCount repeats until the timer is removed, and otherwise the timer
        /// fires max(repeatCount, 1) times.
        /// </summary>
        public int AddTimer(
            float firstCallTime,
            float intervals,
            int repeatCount,
            TimerCallback onTimerCallback,
            TimeMode timeMode,
            UpdateMode updateMode,
            TimerScope timerScope = TimerScope.Game)
        {
            if (onTimerCallback == null)
                return -1;

            var timerId = timerIdNumber++;
            var timer = timerPool.TakeOne();
            timer.Id = timerId;
            timer.RemainingTime = firstCallTime;
            timer.Intervals = intervals;
            timer.RepeatCount = repeatCount;
            timer.TriggerCount = 0;
            timer.TimerScope = timerScope;
            timer.TimeMode = timeMode;
            timer.Callback = onTimerCallback;
            // Cleared because pooled objects keep field values from their previous use.
            timer.UpdateCallback = null;
            switch (updateMode)
            {
                case UpdateMode.Update:
                    updateTimer.Add(timer);
                    timerIds.Add(timerId);
                    break;

                case UpdateMode.FixedUpdate:
                    fixedUpdateTimer.Add(timer);
                    timerIds.Add(timerId);
                    break;

                case UpdateMode.LateUpdate:
                    lateUpdateTimer.Add(timer);
                    timerIds.Add(timerId);
                    break;
            }

            return timerId;
        }


        /// <summary>
        /// Returns false for an unknown id or one already marked; the mark is checked before the
        /// timer's update, so a marked timer does not fire again.
        /// </summary>
        public bool RemoveTimer(int timerId)
        {
            if (!timerIds.Contains(timerId))
                return false;

            if (!toRemoveTimerIds.Add(timerId))
                return false;

            return true;
        }

        /// <summary>
        /// Clears the caller's variable before checking, so it reads 0 afterwards even when false
        /// is returned.
        /// </summary>
        public bool TryRemoveTimer(ref int timerId)
        {
            var id = timerId;
            timerId = 0;
            if (!timerIds.Contains(id))
                return false;

            if (!toRemoveTimerIds.Add(id))
                return false;

            return true;
        }

        /// <summary>
        /// Counts every matching timer, including ones already marked, and removal is deferred as
        /// in RemoveTimer.
        /// </summary>
        public int RemoveTimerByScope(TimerScope timerScope)
        {
            var count = 0;

            void remove(List<ITimer> timers)
            {
                foreach (var timer in timers)
                {
                    if (timer.TimerScope != timerScope)
                        continue;

                    toRemoveTimerIds.Add(timer.Id);
                    count++;
                }
            }

            remove(updateTimer);
            remove(frameTimer);
            remove(endFrameTimer);
            remove(fixedUpdateTimer);
            remove(lateUpdateTimer);

            return count;
        }

        private void OnFixedUpdate()
        {
            var deltaTime = Time.fixedDeltaTime;
            var unscaledDeltaTime = Time.fixedUnscaledDeltaTime;
            UpdateTimer(deltaTime, unscaledDeltaTime, fixedUpdateTimer);
        }

        private void OnUpdate()
        {
            var deltaTime = Time.deltaTime;
            var unscaledDeltaTime = Time.unscaledDeltaTime;
            UpdateTimer(deltaTime, unscaledDeltaTime, updateTimer);
            UpdateTimer(deltaTime, unscaledDeltaTime, frameTimer);
        }

        private void OnLateUpdate()
        {
            var deltaTime = Time.deltaTime;
            var unscaledDeltaTime = Time.unscaledDeltaTime;
            UpdateTimer(deltaTime, unscaledDeltaTime, lateUpdateTimer);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet visited, and timers that
        /// callbacks append to the same list wait for the next pass.
        /// </summary>
        private void UpdateTimer(float deltaTime, float unscaledDeltaTime, IList<ITimer> timers)
        {
            for (var i = timers.Count - 1; i >= 0; --i)
            {
                var timer = timers[i];

                // 需要删除
                if (toRemoveTimerIds.Contains(timer.Id))
                {
                    // A marked timer is removed without firing, and its mark is cleared with it.
                    timers.RemoveAt(i);
                    timerIds.Remove(timer.Id);
                    toRemoveTimerIds.Remove(timer.Id);
                    timer.Recycle();
                }
                // 更新
                else if (timer.Update(timer.TimeMode == TimeMode.ScaleTime ? deltaTime : unscaledDeltaTime))
                {
                    // Update returning true means the timer has finished: it leaves the list and
                    // timerIds and goes back to its pool.
                    timers.RemoveAt(i);
                    timerIds.Remove(timer.Id);
                    timer.Recycle();
                }
            }
        }

        /// <summary>
        /// Common view over both timer kinds, so one UpdateTimer loop can drive every list.
        /// </summary>
        private interface ITimer
        {
            int Id { get; }
            TimeMode TimeMode { get; }
            TimerScope TimerScope { get; }
            bool Update(float dt);
            void Recycle();
        }

        private class FrameTimer : ITimer
        {
            public int Id;
            public TimeMode TimeMode;
            public TimerScope TimerScope;
            public int TriggerFrame;
            public Action Callback;

            int ITimer.Id => Id;
            TimeMode ITimer.TimeMode => TimeMode;
            TimerScope ITimer.TimerScope => TimerScope;

            /// <summary>
            /// Ignores dt and checks only the frame count; once that is reached it fires once, logs
            /// any exception and reports itself finished.
            /// </summary>
            public bool Update(float dt)
            {
                if (Time.frameCount >= TriggerFrame)
                {
                    try
                    {
                        Callback();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }

                    return true;
                }

                return false;
            }

            public void Recycle()
            {
                frameTimerPool.Recycle(this);
            }
        }

        private class Timer : ITimer
        {
            public int Id;
            public float RemainingTime;
            public float Intervals;
            public int RepeatCount;
            public uint TriggerCount;
            public TimerScope TimerScope;
            public TimeMode TimeMode;

            public TimerCallback Callback;
            public TimerCallback UpdateCallback;

            int ITimer.Id => Id;
            TimeMode ITimer.TimeMode => TimeMode;
            TimerScope ITimer.TimerScope => TimerScope;

            /// <summary>
            /// Example with Intervals 1, RemainingTime 0.3 and dt 0.5: RemainingTime becomes -0.2,
            /// the C# remainder keeps it at -0.2, adding 1 gives 0.8, and the timer fires once. A
            /// dt of 2.5 also leaves 0.8 and fires only once, so skipped intervals are dropped, not
            /// caught up.
            /// </summary>
            public bool Update(float dt)
            {
                // UpdateCallback, when set, runs on every update before time is subtracted, and
                // its exceptions are not caught here.
                if (UpdateCallback != null)
                {
                    var args = new TimerEventArgs();
                    args.Id = Id;
                    args.TriggerCount = TriggerCount;
                    UpdateCallback(args);
                }

                RemainingTime -= dt;
                if (RemainingTime <= 0)
                {
                    // With Intervals at or below 0 the remainder step is skipped; RemainingTime
                    // then stays at or below zero, so the timer fires on every update.
                    if (Intervals > 0)
                    {
                        RemainingTime %= Intervals;
                    }
                    RemainingTime += Intervals;
                    TriggerCount++;

                    Invoke();

                    // TriggerCount is incremented before this check, so RepeatCount 3 fires three
                    // times and RepeatCount 0 or 1 fires once.
                    if (RepeatCount < 0 || TriggerCount < RepeatCount)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }

                return false;
            }

            public void Recycle()
            {
                timerPool.Recycle(this);
            }

            /// <summary>
            /// Exceptions from the callback are logged, so the repeat count check after Invoke
            /// still runs.
            /// </summary>
            private void Invoke()
            {
                var args = new TimerEventArgs();
                args.Id = Id;
                args.TriggerCount = TriggerCount;
                try
                {
                    Callback(args);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        #endregion

        /// <summary>
        /// Singleton component whose Unity loop methods forward to the manager only while the
        /// manager's singleton exists.
        /// </summary>
        private class Mono : MonoBehaviour
        {
            private void LateUpdate()
            {
                if (HasInstance)
                    Instance.OnLateUpdate();
            }

            private void Update()
            {
                if (HasInstance)
                    Instance.OnUpdate();
            }

            private void FixedUpdate()
            {
                if (HasInstance)
                    Instance.OnFixedUpdate();
            }
        }

        IEnumerator IManager.InitAsync()
        {
            yield break;
        }

        void IManager.Dispose()
        {
        }

        /// <summary>
        /// Fetches the driver component when the singleton is created; AddEndFrameCall runs its
        /// coroutine on it.
        /// </summary>
        protected override void OnCreateInstance()
        {
            base.OnCreateInstance();
            mono = SingletonMonoObject<Mono>.Instance;
        }

        /// <summary>
        /// Drops and removes the driver, which stops the forwarded update calls.
        /// </summary>
        protected override void OnRemoveInstance()
        {
            mono = null;
            SingletonMonoObject<Mono>.RemoveInstance();
            base.OnRemoveInstance();
        }
    }
}
