/*
 * Forwards Unity's LateUpdate to registered ILateUpdatable objects. Creating the singleton fetches
 * a hidden MonoBehaviour whose LateUpdate calls OnLateUpdate, and removing the singleton removes
 * that component. Register and Unregister only stage changes, and these are applied at the start
 * of the next LateUpdate, removals before additions. Callbacks can therefore register or
 * unregister during the pass without changing the set being walked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace FrameworkNs
{
    public class LateUpdatableManager : Singleton<LateUpdatableManager>
    {
        private HashSet<ILateUpdatable> lateUpdatables = new();
        private HashSet<ILateUpdatable> toAdd = new();
        private HashSet<ILateUpdatable> toRemove = new();

        private Mono mono;


        protected override void OnCreateInstance()
        {
            base.OnCreateInstance();
            this.mono = SingletonMonoObject<Mono>.Instance;
        }

        protected override void OnRemoveInstance()
        {
            this.mono = null;
            SingletonMonoObject<Mono>.RemoveInstance();
            base.OnRemoveInstance();
        }

        public void Register(ILateUpdatable updatable)
        {
            if (updatable == null)
            {
                return;
            }

            // A pending removal is cancelled here, so Unregister followed by Register in one frame
            // leaves an active object in place.
            this.toRemove.Remove(updatable);
            if (this.lateUpdatables.Contains(updatable))
            {
                return;
            }

            this.toAdd.Add(updatable);
        }

        public void Unregister(ILateUpdatable updatable)
        {
            if (updatable == null)
            {
                return;
            }

            // A pending add is cancelled in the same way: Register then Unregister before the next
            // LateUpdate leaves nothing registered.
            this.toAdd.Remove(updatable);
            if (!this.lateUpdatables.Contains(updatable))
            {
                return;
            }

            this.toRemove.Add(updatable);
        }

        private void OnLateUpdate()
        {
            var deltaTime = Time.deltaTime;
            if (this.toRemove.Count > 0)
            {
                foreach (var t in this.toRemove)
                {
                    this.lateUpdatables.Remove(t);
                }

                this.toRemove.Clear();
            }

            if (this.toAdd.Count > 0)
            {
                foreach (var t in this.toAdd)
                {
                    this.lateUpdatables.Add(t);
                }

                this.toAdd.Clear();
            }


            // Every object gets the same deltaTime, read at the start of this frame's pass.
            foreach (var updateable in this.lateUpdatables)
            {
                updateable.OnLateUpdate(deltaTime);
            }
        }

        private class Mono : MonoBehaviour
        {
            private void LateUpdate()
            {
                // Once no manager instance exists, the component skips the call.
                if (!LateUpdatableManager.HasInstance)
                {
                    return;
                }
                LateUpdatableManager.Instance.OnLateUpdate();
            }
        }
    }
}
