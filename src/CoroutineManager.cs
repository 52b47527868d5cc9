/*
 * Runs coroutines on one hidden MonoBehaviour and returns an AsyncOperate handle for each, which
 * can be waited on, polled or stopped. handleDict links each enumerator to its handle: Run waits
 * for the enumerator, then completes the handle only if the entry is still there. StopCoroutine
 * removes the entry first and then cancels, which stops the Unity coroutine, so a stopped handle
 * is never marked completed by Run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs
{
    public class CoroutineOperate : AsyncOperate
    {
    }
    public class CoroutineManager : Singleton<CoroutineManager>
    {
        class Mono : MonoBehaviour { }
        /// <summary>
        /// Host object for all coroutines; created on first use and destroyed when the manager
        /// instance is removed.
        /// </summary>
        private static Mono mono { get => SingletonMonoObject<Mono>.Instance; }
        /// <summary>
        /// Dictionary.Add throws if the same enumerator object is started again while still
        /// tracked.
        /// </summary>
        Dictionary<IEnumerator, CoroutineHandle> handleDict = new Dictionary<IEnumerator, CoroutineHandle>();
        protected override void OnRemoveInstance()
        {
            SingletonMonoObject<Mono>.RemoveInstance();
            base.OnRemoveInstance();
        }
        public CoroutineOperate StartCoroutine(IEnumerator enumerator)
        {
            // Null input logs an error and yields no handle.
            if(enumerator ==  null)
            {
                Debug.LogError("尝试启动一个空的协程失败!");
                return null;
            }
            CoroutineHandle handle = new CoroutineHandle(enumerator);
            handleDict.Add(enumerator, handle);
            // The wrapper Run is started rather than the enumerator itself, so completion can be
            // reported after the enumerator ends.
            handle.Coroutine = mono.StartCoroutine(Run(enumerator));
            return handle;
        }
        public void StopCoroutine(CoroutineOperate handle)
        {
            if (!(handle is CoroutineHandle coroutineHandle))
                return;
            // Handles already finished or already stopped are left as they are.
            if (coroutineHandle.IsDone || coroutineHandle.Coroutine == null)
                return;
            handleDict.Remove(coroutineHandle.Enumerator);
            coroutineHandle.Cancel();
        }

        IEnumerator Run(IEnumerator enumerator)
        {
            // Yielding an IEnumerator makes Unity run it as a nested coroutine and resume here
            // only after it ends.
            yield return enumerator;
            if (handleDict.TryGetValue(enumerator, out var handle) == false)
            {
                yield break;
            }
            handleDict.Remove(enumerator);
            handle.SetCompleted();
        }
        class CoroutineHandle : CoroutineOperate
        {
            public IEnumerator Enumerator;
            public Coroutine Coroutine;

            public CoroutineHandle(IEnumerator enumerator)
            {
                this.Enumerator = enumerator;
            }
            /// <summary>
            /// A handle whose enumerator was cleared by a reset counts as done on its next poll.
            /// </summary>
            protected override void Update()
            {
                base.Update();

                if (Enumerator == null)
                {
                    isDone = true;
                }
            }
            protected override void OnCancel()
            {
                base.OnCancel();
                if (Coroutine != null)
                {
                    mono.StopCoroutine(Coroutine);
                    Coroutine = null;
                }
            }
            /// <summary>
            /// Stops the running coroutine, tries to rewind the enumerator (C# iterator methods
            /// throw NotSupportedException from Reset, which is ignored), then drops it so the next
            /// Update marks the handle done.
            /// </summary>
            protected override void OnReset()
            {
                base.OnReset();
                if (Coroutine != null)
                {
                    mono.StopCoroutine(Coroutine);
                    Coroutine = null;
                }
                if (Enumerator != null)
                {
                    try
                    {
                        Enumerator.Reset();
                    }
                    catch (System.NotSupportedException)
                    {
                    }
                    Enumerator = null;
                }
            }
        }

    }
}
