/*
 * Calls OnFixedUpdate with Time.fixedDeltaTime on every registered object once per physics step,
 * driven by a hidden MonoBehaviour made when the manager is created. Register and Unregister only
 * queue changes in toAdd and toRemove; these are applied at the start of the next step, so calls
 * made during the update loop never change the set being enumerated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs
{
	public class FixedUpdatableManager : Singleton<FixedUpdatableManager>
	{
        Mono mono;

        HashSet<IFixedUpdatable> fixedUpdatables = new HashSet<IFixedUpdatable>();
		HashSet<IFixedUpdatable> toAdd = new HashSet<IFixedUpdatable>();
		HashSet<IFixedUpdatable> toRemove = new HashSet<IFixedUpdatable>();
        class Mono : MonoBehaviour
        {
            private void FixedUpdate()
            {
                // Checking HasInstance keeps a leftover behaviour from recreating the manager
                // after it was removed.
                if (HasInstance)
                {
                    Instance.OnFixedUpdate();
                }
            }
        }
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
		public void Register(IFixedUpdatable updatable)
		{
			if (updatable == null)
			{ return; }
			// Cancels a pending removal first, so Unregister then Register within one step leaves
			// the object registered.
			toRemove.Remove(updatable);
			if(fixedUpdatables.Contains(updatable))
			{ return; }
			toAdd.Add(updatable);
		}
		public void Unregister(IFixedUpdatable updatable)
		{
			if(updatable == null)
			{ return; }
			// Likewise cancels a pending add, so an object registered and unregistered before the
			// next step is never updated.
			toAdd.Remove(updatable);
            if (!fixedUpdatables.Contains(updatable))
            { return; }
			toRemove.Add(updatable);
        }
		
		void OnFixedUpdate()
		{
            float deltaTime = Time.fixedDeltaTime;
			// Removals apply before additions; an item cannot be in both pending sets because
			// Register and Unregister each clear it from the other.
			if (toRemove.Count > 0)
			{
				foreach (var item in toRemove)
				{
                    fixedUpdatables.Remove(item);
                }
				toRemove.Clear();
			}
			if(toAdd.Count > 0)
			{
				foreach (var item in toAdd)
				{
					fixedUpdatables.Add(item);
                }
				toAdd.Clear();
			}
			foreach (var item in fixedUpdatables)
			{
				item.OnFixedUpdate(deltaTime);
			}

        }
	}
}
