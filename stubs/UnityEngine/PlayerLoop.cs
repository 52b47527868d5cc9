// Stand-in of Unity's player loop, Time, coroutines and yield instructions. PlayerLoop is the stand-in's own
// entry (Unity has no such class): the host or a test runs frames with PlayerLoop.RunFrame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.UI;

namespace UnityEngine
{
    // Runs the frames that Unity's engine would run. A frame: Time advances (frameCount, time, deltaTime ...),
    // pending destroys and finished async loads are handled, then pending Start, FixedUpdate (once), Update,
    // coroutines resumed after `yield return null` / nested enumerators / awaited operations, LateUpdate,
    // the UI layout and graphic rebuild, WaitForEndOfFrame coroutines, and finally the frame's destroys.
    public static class PlayerLoop
    {
        private const float DefaultFrameDeltaTime = 1f / 60f;

        private enum Phase
        {
            Outside,
            Frame,
            EndOfFrame,
        }

        private static float s_FrameDeltaTime = DefaultFrameDeltaTime;
        private static Phase s_Phase = Phase.Outside;
        private static readonly List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(AsyncOperation operation, int frame)> s_Operations = new List<(AsyncOperation, int)>();

        // The delta time of the frames to come (seconds, default 1/60). Time.deltaTime shows it during a frame.
        public static float FrameDeltaTime
        {
            get => s_FrameDeltaTime;
            set
            {
                if (value < 0f || float.IsNaN(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "The frame delta time cannot be negative.");
                }
                s_FrameDeltaTime = value;
            }
        }

        public static void RunFrame()
        {
            if (s_Phase != Phase.Outside)
            {
                throw new InvalidOperationException("PlayerLoop.RunFrame cannot run inside a frame.");
            }
            s_Phase = Phase.Frame;
            try
            {
                Time.BeginFrame(s_FrameDeltaTime);
                Lifecycle.ProcessDestroyQueue();
                CompleteOperations();
                RunStarts();
                Time.s_InFixedStep = true;
                try
                {
                    // FixedUpdate is sent exactly once per frame here, whatever FrameDeltaTime is.
                    // Unity instead runs it zero or more times per frame, once for each fixed step
                    // that the accumulated time allows.
                    Broadcast("FixedUpdate");
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
                Broadcast("Update");
                ResumeCoroutines(false);
                Broadcast("LateUpdate");
                CanvasUpdateRegistry.PerformUpdate();
                s_Phase = Phase.EndOfFrame;
                ResumeCoroutines(true);
                Lifecycle.ProcessDestroyQueue();
            }
            finally
            {
                s_Phase = Phase.Outside;
            }
        }

        // Sends OnApplicationQuit to the enabled MonoBehaviours, then destroys everything as Reset() does.
        public static void Quit()
        {
            foreach (var behaviour in EnabledBehaviours(false))
            {
                Lifecycle.Send(behaviour, "OnApplicationQuit");
            }
            Reset();
        }

        public static void SetApplicationFocus(bool hasFocus)
        {
            foreach (var behaviour in EnabledBehaviours(false))
            {
                Lifecycle.Send(behaviour, "OnApplicationFocus", hasFocus);
            }
        }

        public static void SetApplicationPause(bool pauseStatus)
        {
            foreach (var behaviour in EnabledBehaviours(false))
            {
                Lifecycle.Send(behaviour, "OnApplicationPause", pauseStatus);
            }
        }

        // A fresh start: destroys every live object (OnDisable / OnDestroy run), drops coroutines, pending
        // loads and layout rebuilds, empties the registry stand-in and sets Time and FrameDeltaTime back.
        public static void Reset()
        {
            if (s_Phase != Phase.Outside)
            {
                throw new InvalidOperationException("PlayerLoop.Reset cannot run inside a frame.");
            }
            Lifecycle.DestroyAll();
            s_PendingStarts.Clear();
            s_Coroutines.Clear();
            s_Operations.Clear();
            CanvasUpdateRegistry.Clear();
            Resources.Clear();
            Microsoft.Win32.Registry.ResetStore();
            s_FrameDeltaTime = DefaultFrameDeltaTime;
            Time.ResetClock();
        }

        // ---- phases ----

        private static List<MonoBehaviour> EnabledBehaviours(bool startedOnly)
        {
            var behaviours = new List<MonoBehaviour>();
            foreach (var obj in Object.s_Live)
            {
                if (obj is MonoBehaviour behaviour && behaviour.m_Enabled && (!startedOnly || behaviour.m_Started))
                {
                    behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        private static void Broadcast(string message)
        {
            foreach (var behaviour in EnabledBehaviours(true))
            {
                if (behaviour.m_Enabled && behaviour.IsAlive)
                {
                    Lifecycle.Send(behaviour, message);
                }
            }
        }

        internal static void QueueStart(MonoBehaviour behaviour)
        {
            if (!behaviour.m_StartQueued)
            {
                behaviour.m_StartQueued = true;
                s_PendingStarts.Add(behaviour);
            }
        }

        private static void RunStarts()
        {
            while (s_PendingStarts.Count > 0)
            {
                var pending = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (var behaviour in pending)
                {
                    behaviour.m_StartQueued = false;
                    if (behaviour.m_Started || !behaviour.m_Enabled || !behaviour.IsAlive)
                    {
                        continue;
                    }
                    behaviour.m_Started = true;
                    Lifecycle.Send(behaviour, "Start");
                }
            }
        }

        internal static void RegisterOperation(AsyncOperation operation)
        {
            s_Operations.Add((operation, Time.frameCount));
        }

        // An operation started in a frame (or between frames) completes at the start of a later frame.
        private static void CompleteOperations()
        {
            var due = new List<AsyncOperation>();
            for (int i = s_Operations.Count - 1; i >= 0; i--)
            {
                if (s_Operations[i].frame < Time.frameCount)
                {
                    due.Insert(0, s_Operations[i].operation);
                    s_Operations.RemoveAt(i);
                }
            }
            foreach (var operation in due)
            {
                operation.Complete();
            }
        }

        // ---- coroutines ----

        private enum Wait
        {
            Running,
            NextFrame,
            EndOfFrame,
            Coroutine,
            Operation,
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner);
            coroutine.m_Stack.Push(routine);
            s_Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            coroutine.m_Done = true;
            s_Coroutines.Remove(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            for (int i = s_Coroutines.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(s_Coroutines[i].m_Owner, owner))
                {
                    s_Coroutines[i].m_Done = true;
                    s_Coroutines.RemoveAt(i);
                }
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            StopCoroutine(coroutine);
            foreach (var waiting in s_Coroutines.ToArray())
            {
                if (!waiting.m_Done && waiting.m_Wait == (int)Wait.Coroutine && ReferenceEquals(waiting.m_WaitFor, coroutine))
                {
                    Step(waiting);
                }
            }
        }

        // Runs a coroutine until it yields something to wait for, or ends.
        private static void Step(Coroutine coroutine)
        {
            coroutine.m_Wait = (int)Wait.Running;
            coroutine.m_WaitFor = null;
            while (!coroutine.m_Done)
            {
                var top = coroutine.m_Stack.Peek();
                bool moved;
                object yielded = null;
                try
                {
                    moved = top.MoveNext();
                    if (moved)
                    {
                        yielded = top.Current;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(coroutine);
                    return;
                }
                if (coroutine.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.m_Stack.Pop();
                    if (coroutine.m_Stack.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    continue;
                }
                switch (yielded)
                {
                    case null:
                        WaitFor(coroutine, Wait.NextFrame, null, Time.frameCount + 1);
                        return;
                    case WaitForEndOfFrame _:
                        WaitFor(coroutine, Wait.EndOfFrame, null, s_Phase == Phase.Frame ? Time.frameCount : Time.frameCount + 1);
                        return;
                    case Coroutine other:
                        if (other.m_Done)
                        {
                            WaitFor(coroutine, Wait.NextFrame, null, Time.frameCount + 1);
                        }
                        else
                        {
                            WaitFor(coroutine, Wait.Coroutine, other, Time.frameCount + 1);
                        }
                        return;
                    case AsyncOperation operation:
                        WaitFor(coroutine, Wait.Operation, operation, Time.frameCount + 1);
                        return;
                    case IEnumerator nested when !coroutine.m_Stack.Contains(nested):
                        coroutine.m_Stack.Push(nested);
                        continue;
                    default:
                        WaitFor(coroutine, Wait.NextFrame, null, Time.frameCount + 1);
                        return;
                }
            }
        }

        private static void WaitFor(Coroutine coroutine, Wait wait, object waitFor, int frame)
        {
            coroutine.m_Wait = (int)wait;
            coroutine.m_WaitFor = waitFor;
            coroutine.m_ResumeFrame = frame;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in s_Coroutines.ToArray())
            {
                if (coroutine.m_Done || Time.frameCount < coroutine.m_ResumeFrame)
                {
                    continue;
                }
                var wait = (Wait)coroutine.m_Wait;
                bool resume;
                if (endOfFrame)
                {
                    resume = wait == Wait.EndOfFrame;
                }
                else
                {
                    resume = wait == Wait.NextFrame
                        || (wait == Wait.Coroutine && ((Coroutine)coroutine.m_WaitFor).m_Done)
                        || (wait == Wait.Operation && ((AsyncOperation)coroutine.m_WaitFor).m_IsDone);
                }
                if (resume)
                {
                    Step(coroutine);
                }
            }
        }
    }

    public static class Time
    {
        private const float DefaultFixedDeltaTime = 0.02f;

        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static int s_FrameCount;
        private static double s_Time;
        private static float s_DeltaTime;
        internal static bool s_InFixedStep;

        public static int frameCount => s_FrameCount;

        /// <summary>
        /// Time here advances by exactly FrameDeltaTime on each RunFrame, so three frames at the
        /// default 1/60 give 0.05. Unity advances it by the real time measured between frames.
        /// </summary>
        public static float time => (float)s_Time;

        /// <summary>
        /// deltaTime reads the same fields as unscaledDeltaTime, so the two are always equal here.
        /// Unity scales deltaTime by Time.timeScale and leaves unscaledDeltaTime unscaled.
        /// </summary>
        public static float deltaTime => s_InFixedStep ? DefaultFixedDeltaTime : s_DeltaTime;

        public static float unscaledDeltaTime => s_InFixedStep ? DefaultFixedDeltaTime : s_DeltaTime;

        /// <summary>
        /// fixedDeltaTime is fixed at 0.02 and has no setter, whereas Unity's Time.fixedDeltaTime
        /// can be assigned.
        /// </summary>
        public static float fixedDeltaTime => DefaultFixedDeltaTime;

        public static float fixedUnscaledDeltaTime => DefaultFixedDeltaTime;

        public static double realtimeSinceStartupAsDouble => s_Clock.Elapsed.TotalSeconds;

        public static double unscaledTimeAsDouble => s_Time;

        internal static void BeginFrame(float deltaTime)
        {
            s_FrameCount++;
            s_DeltaTime = deltaTime;
            s_Time += deltaTime;
        }

        internal static void ResetClock()
        {
            s_FrameCount = 0;
            s_Time = 0;
            s_DeltaTime = 0f;
            s_InFixedStep = false;
            s_Clock.Restart();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal int m_Wait;
        internal object m_WaitFor;
        internal int m_ResumeFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner)
        {
            m_Owner = owner;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        protected CustomYieldInstruction()
        {
        }

        public abstract bool keepWaiting { get; }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext()
        {
            return keepWaiting;
        }

        void IEnumerator.Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        private Action<AsyncOperation> m_Completed;

        // A handler added after the operation is done is called at once, as in Unity.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                {
                    Call(value);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove => m_Completed -= value;
        }

        internal void Complete()
        {
            if (m_IsDone)
            {
                return;
            }
            m_IsDone = true;
            var handlers = m_Completed;
            m_Completed = null;
            Call(handlers);
        }

        private void Call(Action<AsyncOperation> handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action<AsyncOperation> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
