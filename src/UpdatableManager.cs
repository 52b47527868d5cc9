/*
 * Singleton that calls OnUpdate with the frame's delta time on each registered IUpdatable, driven
 * by a hidden MonoBehaviour. Registration and removal are staged in toAdd and toRemove and applied
 * at the start of the next update, so calls made from inside an OnUpdate never change the set
 * being enumerated. Plain Action<float> callbacks share one internal IUpdatable that is registered
 * on first use.
 */
using System;
using System.Collections.Generic;
using FrameworkNs.ManagerNs;
using UnityEngine;

namespace FrameworkNs
{
    public class UpdatableManager : Singleton<UpdatableManager>
    {
        private Mono mono;

        protected override void OnCreateInstance()
        {
            base.OnCreateInstance();
            mono = SingletonMonoObject<Mono>.Instance;
        }

        protected override void OnRemoveInstance()
        {
            mono = null;
            SingletonMonoObject<Mono>.RemoveInstance();
            base.OnRemoveInstance();
        }

        private class Mono : MonoBehaviour
        {
            private void Update()
            {
                if (HasInstance)
                    Instance.OnUpdate();
            }
        }

        /// <summary>
        /// Live set enumerated each frame; a HashSet gives no defined call order.
        /// </summary>
        private HashSet<IUpdatable> updatables = new HashSet<IUpdatable>();
        private HashSet<IUpdatable> toAdd = new HashSet<IUpdatable>();
        private HashSet<IUpdatable> toRemove = new HashSet<IUpdatable>();

        public void Register(IUpdatable updatable)
        {
            if (updatable == null)
                return;

            // Cancels a pending removal first, so Unregister followed by Register in the same
            // frame leaves an active object in place.
            toRemove.Remove(updatable);
            if (updatables.Contains(updatable))
                return;

            toAdd.Add(updatable);
        }

        public void Unregister(IUpdatable updatable)
        {
            if (updatable == null)
                return;

            // Cancels a pending add, so Register followed by Unregister before the next update
            // means the object is never called.
            toAdd.Remove(updatable);
            if (!updatables.Contains(updatable))
                return;

            toRemove.Add(updatable);
        }

        private UpdateInvoker updateInvoker = new UpdateInvoker();

        /// <summary>
        /// Every call after the first is a no-op for Register, because the invoker is already live
        /// or queued.
        /// </summary>
        public void AddUpdateCallback(Action<float> callback)
        {
            updateInvoker.Add(callback);
            Register(updateInvoker);
        }

        /// <summary>
        /// Removes only the first matching delegate; the invoker stays registered even when empty.
        /// </summary>
        public void RemoveUpdateCallback(Action<float> callback)
        {
            updateInvoker.Remove(callback);
        }

        private void OnUpdate()
        {
            var dt = Time.deltaTime;
            // Staged changes are applied before the loop, so an object registered during this
            // frame's updates is first called next frame.
            if (toRemove.Count > 0)
            {
                foreach (var updatable in toRemove)
                    updatables.Remove(updatable);
                toRemove.Clear();
            }

            if (toAdd.Count > 0)
            {
                foreach (var updatable in toAdd)
                    updatables.Add(updatable);
                toAdd.Clear();
            }

            // Each call is wrapped so that a throwing updatable is logged and the rest still run.
            foreach (var updatable in updatables)
            {
                try
                {
                    updatable.OnUpdate(dt);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private class UpdateInvoker : IUpdatable
        {
            private List<Action<float>> callbacks = new List<Action<float>>();
            public bool IsEmpty => callbacks.Count <= 0;

            public void OnUpdate(float dt)
            {
                // Runs callbacks newest first; iterating backwards means a callback that removes
                // itself does not cause the one before it to be skipped.
                for (var i = callbacks.Count - 1; i >= 0; --i)
                {
                    try
                    {
                        callbacks[i](dt);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            public void Add(Action<float> callback)
            {
                callbacks.Add(callback);
            }

            public void Remove(Action<float> callback)
            {
                callbacks.Remove(callback);
            }
        }
    }
}
