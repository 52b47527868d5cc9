/*
 * Pools collection instances per concrete type so callers can borrow and return them instead of
 * allocating. Each closed type T gets one lazily created container holding a queue and a reflected
 * delegate to the type's public parameterless Clear. Borrowing dequeues and clears; recycling
 * clears and enqueues up to a size cap. The plain Queue path and the ConcurrentQueue path use
 * separate containers, all registered in one shared set that ClearAllPool empties. Scope structs
 * wrap a borrow in IDisposable, and HashSet<T> has its own methods because it lacks the
 * non-generic ICollection that the generic methods require.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;
using FrameworkNs.UtilitiesNs;
using UnityEngine;

namespace FrameworkNs.PoolNs
{
    /// <summary>
    /// 此类默认是非线程安全的
    /// </summary>
    public static class CollectionPool
    {
        /// <summary>
        /// Registry of every live container of both kinds. Containers add themselves on creation
        /// and are removed by the Clear methods; the concurrent container also uses this set as its
        /// lock object.
        /// </summary>
        private static HashSet<IPoolContainer> poolContainers = new HashSet<IPoolContainer>();

        /// <summary>
        /// Recycle enqueues only while the queue holds at most this many, so a queue can reach 129
        /// entries before further returns are dropped.
        /// </summary>
        private const int maxCount = 128;

        /// <summary>
        /// 线程不安全
        /// </summary>
        public static T GetCollection<T>() where T : class, ICollection, new()
        {
            // HasInstance is checked first so a lookup on an empty pool never creates a container;
            // only Instance, reached through Recycle, creates one.
            if (InternalCollectionContainer<T>.HasInstance && InternalCollectionContainer<T>.Instance.Pool.Count > 0)
            {
                var collection = InternalCollectionContainer<T>.Instance.Pool.Dequeue();

                if (collection == null) collection = new T();

                // Recycle already cleared the collection. The Count check avoids a second
                // reflective Clear call, but still clears anything added to it after it was
                // returned.
                if (collection.Count > 0)
                    InternalCollectionContainer<T>.Instance.ClearCollection(collection);

                return collection;
            }
            else
            {
                return new T();
            }
        }

        /// <summary>
        /// 线程安全的取出集合
        /// </summary>
        public static T GetConcurrentCollection<T>() where T : class, ICollection, new()
        {
            // Count and TryDequeue are separate steps, so another thread can empty the queue
            // between them; if TryDequeue then fails, a new instance is returned instead.
            if (InternalConcurrentCollectionContainer<T>.HasInstance && InternalConcurrentCollectionContainer<T>.Instance.Pool.Count > 0)
            {
                if (InternalConcurrentCollectionContainer<T>.Instance.Pool.TryDequeue(out T t))
                {
                    if (t.Count > 0)
                        InternalConcurrentCollectionContainer<T>.Instance.ClearCollection(t);

                    return t;
                }
                else
                {
                    return new T();
                }
            }
            else
            {
                return new T();
            }
        }


        //使用范围
        public static Scope<T> GetCollectionScope<T>() where T : class, ICollection, new()
        {
            return new Scope<T>();
        }

        /// <summary>
        /// Reading use.Collection on the local makes the scope take its collection before the
        /// struct is copied out. The returned copy and the out variable therefore hold the same
        /// collection that Dispose will recycle.
        /// </summary>
        public static Scope<T> GetCollectionScope<T>(out T collection) where T : class, ICollection, new()
        {
            var use = new Scope<T>();
            collection = use.Collection;
            return use;
        }

        public static ConcurrentScope<T> GetConcurrentCollectionScope<T>() where T : class, ICollection, new()
        {
            return new ConcurrentScope<T>();
        }

        public static ConcurrentScope<T> GetConcurrentCollectionScope<T>(out T collection) where T : class, ICollection, new()
        {
            var use = new ConcurrentScope<T>();
            collection = use.Collection;
            return use;
        }



        /// <summary>
        /// 线程不安全
        /// </summary>
        public static void Recycle<T>(this T collection) where T : class, ICollection, new()
        {
            // The collection is cleared before the cap check, so a return dropped because the pool
            // is full is still emptied. This call creates and registers the container for T if it
            // does not exist yet.
            InternalCollectionContainer<T>.Instance.ClearCollection(collection);

            if (InternalCollectionContainer<T>.Instance.Pool.Count > maxCount)
                return;

            InternalCollectionContainer<T>.Instance.Pool.Enqueue(collection);
        }

        /// <summary>
        /// 线程安全的回收集合
        /// </summary>
        public static void ConcurrentRecycle<T>(this T collection) where T : class, ICollection, new()
        {
            // This method uses only the concurrent container, so it feeds a different pool from
            // the one Recycle and GetCollection use.
            InternalConcurrentCollectionContainer<T>.Instance.ClearCollection(collection);

            if (InternalConcurrentCollectionContainer<T>.Instance.Pool.Count > maxCount)
                return;

            InternalConcurrentCollectionContainer<T>.Instance.Pool.Enqueue(collection);
        }

        /// <summary>
        /// Each ClearPool swaps in an empty queue and nulls that container's static instance, so
        /// the next access builds and registers a fresh container. The registry is then emptied and
        /// a full garbage collection is forced.
        /// </summary>
        public static void ClearAllPool()
        {
            foreach (var item in poolContainers)
            {
                item.ClearPool();
            }

            poolContainers.Clear();

            GC.Collect();
        }

        /// <summary>
        /// Drops only the plain pool for T; the concurrent pool for T is cleared only by
        /// ClearAllPool. If the container was never created, this does nothing.
        /// </summary>
        public static void ClearPool<T>() where T : class, ICollection, new()
        {
            if (!InternalCollectionContainer<T>.HasInstance)
                return;

            var container = InternalCollectionContainer<T>.Instance;

            InternalCollectionContainer<T>.Instance.ClearPool();

            poolContainers.Remove(container);
        }

        private interface IPoolContainer
        {
            void ClearPool();
        }

        /// <summary>
        /// One container per closed T is held in a static field. Instance creates it on first
        /// access, resolves the Clear delegate and registers it, all without locking.
        /// </summary>
        private class InternalCollectionContainer<T> : IPoolContainer
        {
            /// <summary>
            /// This field is static per T and survives ClearPool, so the reflection lookup runs
            /// once per type unless it failed.
            /// </summary>
            private static System.Action<T> clearMethod;

            static InternalCollectionContainer<T> instance;

            public static bool HasInstance => instance != null;

            public static InternalCollectionContainer<T> Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new InternalCollectionContainer<T>();

                        InitClearMethod();

                        poolContainers.Add(instance);
                    }

                    return instance;
                }
            }

            public Queue<T> Pool = new Queue<T>();


            static void InitClearMethod()
            {
                if (clearMethod != null)
                    return;

                var type = typeof(T);

                try
                {
                    // Finds a public parameterless instance Clear and binds it as an open delegate
                    // that takes the collection. If no such method exists, GetMethod returns null,
                    // the chained call throws, and the catch logs an error and leaves clearMethod
                    // null.
                    clearMethod = type.GetMethod("Clear", BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null).CreateDelegate(typeof(System.Action<T>)) as System.Action<T>;
                }
                catch (Exception)
                {
                    Debug.LogError("没有找到指定集合的清理方法，请检查类型是否含有公开实例方法'Clear'");
                }
            }

            /// <summary>
            /// With no Clear delegate this does nothing, so collections of such a type are pooled
            /// and handed out without being emptied.
            /// </summary>
            public void ClearCollection(T collection)
            {
                if (clearMethod != null)
                    clearMethod.Invoke(collection);
            }

            /// <summary>
            /// Replaces the queue instead of clearing it, and nulls the static instance. Removing
            /// the container from the registry is left to the caller.
            /// </summary>
            public void ClearPool()
            {
                Pool = new Queue<T>();
                instance = null;
            }
        }

        private class InternalConcurrentCollectionContainer<T> : IPoolContainer
        {
            private static System.Action<T> clearMethod;

            static InternalConcurrentCollectionContainer<T> instance;

            public static bool HasInstance => instance != null;

            public static InternalConcurrentCollectionContainer<T> Instance
            {
                get
                {
                    // Creation runs under a lock on the shared registry, so two threads cannot
                    // both create and register a container for T. The lock is taken on every
                    // access, not only the first.
                    lock (poolContainers)
                    {
                        if (instance == null)
                        {
                            instance = new InternalConcurrentCollectionContainer<T>();

                            InitClearMethod();

                            poolContainers.Add(instance);
                        }

                        return instance;
                    }
                }
            }

            public ConcurrentQueue<T> Pool = new ConcurrentQueue<T>();

            static void InitClearMethod()
            {
                if (clearMethod != null)
                    return;

                var type = typeof(T);

                try
                {
                    clearMethod = type.GetMethod("Clear", BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null).CreateDelegate(typeof(System.Action<T>)) as System.Action<T>;
                }
                catch (Exception)
                {
                    Debug.LogError("没有找到指定集合的清理方法，请检查类型是否含有公开实例方法'Clear'");
                }
            }

            public void ClearCollection(T collection)
            {
                if (clearMethod != null)
                    clearMethod.Invoke(collection);
            }

            public void ClearPool()
            {
                Pool = new ConcurrentQueue<T>();
                instance = null;
            }
        }

        /// <summary>
        /// Borrows lazily: nothing is taken from the pool until Collection is first read. Dispose
        /// returns the collection through Recycle and forgets it, so a second Dispose does nothing.
        /// Because this is a struct, only the copy whose Collection getter ran remembers the
        /// collection.
        /// </summary>
        public struct Scope<T> : IDisposable where T : class, ICollection, new()
        {
            private T t;

            public bool HasBeenUsed => t != null;


            /// <summary>
            /// HasItem is false both before anything is borrowed and when the collection is empty,
            /// and reading it never borrows.
            /// </summary>
            public bool HasItem => t != null && t.Count > 0;

            public T Collection
            {
                get
                {
                    if (t == null)
                        t = GetCollection<T>();

                    return t;
                }
            }

            public void Dispose()
            {
                if (t != null)
                {
                    t.Recycle<T>();
                    t = default;
                }
            }
        }

        /// <summary>
        /// Follows the same lazy borrow-and-return pattern as Scope, but through
        /// GetConcurrentCollection and ConcurrentRecycle.
        /// </summary>
        public struct ConcurrentScope<T> : IDisposable where T : class, ICollection, new()
        {
            private T t;

            public bool HasBeenUsed => t != null;


            public bool HasItem => t != null && t.Count > 0;

            public T Collection
            {
                get
                {
                    if (t == null)
                        t = GetConcurrentCollection<T>();

                    return t;
                }
            }

            public void Dispose()
            {
                if (t != null)
                {
                    t.ConcurrentRecycle<T>();
                    t = default;
                }
            }
        }

        /// <summary>
        /// Scope for a pooled HashSet&lt;T&gt;. Contains returns false without borrowing, while
        /// Add, AddRange and Remove go through Collection and so take a set on first use.
        /// </summary>
        public struct HashSetScope<T> : IDisposable
        {
            private HashSet<T> t;

            public bool HasBeenUsed => t != null;


            public bool HasItem => t != null && t.Count > 0;

            public bool Contains(T value) => t == null ? false : t.Contains(value);

            public void Add(T item)
            {
                Collection.Add(item);
            }
            public void AddRange(IEnumerable<T> enumerator)
            {
                Collection.AddRange<T>(enumerator);
            }

            public void Remove(T item)
            {
                Collection.Remove(item);
            }

            public HashSet<T> Collection
            {
                get
                {
                    if (t == null)
                        t = GetHashSet<T>();

                    return t;
                }
            }

            public void Dispose()
            {
                if (t != null)
                {
                    // Because the explicit type argument is the element type, this call binds to
                    // the HashSet overload of Recycle.
                    t.Recycle<T>();
                    t = null;
                }
            }
        }


        #region HashSet
        /// <summary>
        /// HashSet&lt;T&gt; does not implement the non-generic ICollection that GetCollection
        /// requires, so these methods use the
        /// InternalCollectionContainer&lt;HashSet&lt;TElement&gt;&gt; container directly, giving
        /// one pool per element type.
        /// </summary>
        public static HashSet<TElement> GetHashSet<TElement>()
        {
            if (InternalCollectionContainer<HashSet<TElement>>.HasInstance && InternalCollectionContainer<HashSet<TElement>>.Instance.Pool.Count > 0)
            {
                HashSet<TElement> hashSet = InternalCollectionContainer<HashSet<TElement>>.Instance.Pool.Dequeue();

                if (hashSet.Count > 0)
                    InternalCollectionContainer<HashSet<TElement>>.Instance.ClearCollection(hashSet);

                return hashSet;
            }
            else
            {
                return new HashSet<TElement>();
            }
        }

        public static HashSetScope<TElement> GetHashSetScope<TElement>()
        {
            return new HashSetScope<TElement>();
        }

        public static HashSetScope<TElement> GetHashSetScope<TElement>(out HashSet<TElement> collection)
        {
            var use = new HashSetScope<TElement>();
            collection = use.Collection;

            return use;
        }

        /// <summary>
        /// Clears the set, then enqueues it unless the pool already holds more than maxCount sets;
        /// the first call creates the container.
        /// </summary>
        public static void Recycle<TElement>(this HashSet<TElement> collection)
        {
            InternalCollectionContainer<HashSet<TElement>>.Instance.ClearCollection(collection);

            if (InternalCollectionContainer<HashSet<TElement>>.Instance.Pool.Count > maxCount)
                return;

            InternalCollectionContainer<HashSet<TElement>>.Instance.Pool.Enqueue(collection);
        }

        public static void ClearHashSetPool<TElement>()
        {
            if (!InternalCollectionContainer<HashSet<TElement>>.HasInstance)
                return;

            var container = InternalCollectionContainer<HashSet<TElement>>.Instance;

            InternalCollectionContainer<HashSet<TElement>>.Instance.ClearPool();

            poolContainers.Remove(container);
        }
        #endregion
    }

    public static class CollectionEx
    {
        /// <summary>
        /// 直接在字典中清除空值项
        /// </summary>
        public static void ClearNullValue<TKey, TValue>(this Dictionary<TKey, TValue> dict) where TValue : class
        {
            if (dict == null || dict.Count <= 0)
                return;

            // Keys are gathered into a pooled list and removed after the loop, so the dictionary
            // is not changed while it is being enumerated; the list goes back to the pool at the
            // end.
            var nullValueKeys = CollectionPool.GetCollection<List<TKey>>();

            foreach (var item in dict)
            {
                if (item.Value == null)
                    nullValueKeys.Add(item.Key);
            }

            for (int i = 0; i < nullValueKeys.Count; i++)
            {
                dict.Remove(nullValueKeys[i]);
            }

            CollectionPool.Recycle(nullValueKeys);
        }

        /// <summary>
        /// The returned set comes from the pool and goes back to it only through Recycle.
        /// </summary>
        public static HashSet<T> ToPoolHashSet<T>(this IEnumerable<T> enumerable)
        {
            var hashset = CollectionPool.GetHashSet<T>();
            hashset.AddRange(enumerable);

            return hashset;
        }

        public static CollectionPool.HashSetScope<T> ToPoolHashSet<T>(this IEnumerable<T> enumerable, out HashSet<T> collection)
        {
            var use = CollectionPool.GetHashSetScope<T>(out collection);
            collection.AddRange<T>(enumerable);

            return use;
        }

        /// <summary>
        /// Reads use.Collection on the local before returning, so the returned scope already holds
        /// the filled list.
        /// </summary>
        public static CollectionPool.Scope<List<T>> ToPoolListScope<T>(this IEnumerable<T> enumerable)
        {
            var use = CollectionPool.GetCollectionScope<List<T>>();

            use.Collection.AddRange(enumerable);

            return use;
        }

        /// <summary>
        /// Unlike the overload above, this one accepts a null enumerable and skips null items.
        /// </summary>
        public static CollectionPool.Scope<List<T>> ToPoolListScope<T>(this IEnumerable<T> enumerable, out List<T> collection) where T : class
        {
            var use = CollectionPool.GetCollectionScope<List<T>>(out collection);

            if (enumerable != null)
                foreach (var item in enumerable)
                {
                    if (item == null)
                        continue;

                    collection.Add(item);
                }

            return use;
        }
    }
}
