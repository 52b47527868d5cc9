/*
 * Keeps a process-wide set of IObject instances, reached through the singleton Instance, and
 * raises events on each add and remove. It copies the members of a requested type into
 * collections. The scope structs take a pooled list or hash set on the first read of Collection,
 * fill it from Instance, and return it to the pool on Dispose.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs
{

    public class ObjectManager : Singleton<ObjectManager>
    {
        public event Action<IObject> OnRegister;
        public event Action<IObject> OnUnregister;


        public void Register(IObject obj)
        {
            if (obj == null) return;

            // Backed by a HashSet, so registering an object twice keeps one entry but raises
            // OnRegister both times.
            objects.Add(obj);

            OnRegister?.Invoke(obj);
        }
        
        public void Unregister(IObject obj)
        {
            if (obj == null) return;

            objects.Remove(obj);

            // Raised even when obj was never registered.
            OnUnregister?.Invoke(obj);
        }

        public void GetObjects<T>(ICollection<T> collection)
        {
            if (collection == null) return;

            foreach (var item in objects)
            {
                // The type test keeps only members assignable to T; the set's enumeration order is
                // undefined, so the order in which they are added is too.
                if (item is T value)
                {
                    collection.Add(value);
                }
            }
        }
        
        public ListScope<T> GetObjectsToList<T>()
        {
            // A default scope still works, because its Collection getter fills itself lazily from
            // Instance.
            return default;
        }
        
        public HashSetScope<T> GetObjectsToHashSet<T>()
        {
            return default;
        }

        public struct ListScope<TValue> : IDisposable
        {
            private System.Collections.Generic.List<TValue> collection;

            public System.Collections.Generic.List<TValue> Collection
            {
                get
                {
                    // Later reads reuse the first filled list, so objects registered afterwards
                    // are not included.
                    if (collection != null) return collection;
                    
                    var list = PoolNs.CollectionPool.GetCollection<System.Collections.Generic.List<TValue>>();

                    this.collection = list;
                    Instance.GetObjects(list);
                    
                    return this.collection;
                }
            }

            public void Dispose()
            {
                if (collection == null) return;
#pragma warning disable 
                PoolNs.CollectionPool.Recycle(collection);
#pragma warning restore
                // Clearing the field makes a second Dispose return early instead of recycling the
                // list twice.
                collection = null;
            }
        }

        public struct HashSetScope<TValue> : IDisposable
        {
            private System.Collections.Generic.HashSet<TValue> collection;

            public System.Collections.Generic.HashSet<TValue> Collection
            {
                get
                {
                    if (collection != null) return collection;

                    var set = PoolNs.CollectionPool.GetHashSet<TValue>();
                    
                    this.collection = set;
                    Instance.GetObjects(set);
                    
                    return this.collection;
                }
            }

            public void Dispose()
            {
                if (collection == null) return;
#pragma warning disable 
                PoolNs.CollectionPool.Recycle(collection);
#pragma warning restore
                collection = null;
            }
        }
        
        private HashSet<IObject> objects = new HashSet<IObject>();
    }
}
