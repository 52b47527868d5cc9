/*
 * Generic object pool plus a static registry of default pools, one per type. ObjectPool<T> keeps
 * idle objects in a FIFO queue and calls the create delegate when the queue is empty. It runs the
 * IPoolObject hooks and the optional take, recycle and destroy delegates, and offers a Scope
 * struct that returns an object on Dispose. The static ObjectPool class creates one pool per T on
 * first use and lists them so Clean can empty them all.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace FrameworkNs.PoolNs
{
    public static class ObjectPool
    {
        static List<IObjectPool> objectPools = new List<IObjectPool>();

        class PoolSingleton<T> where T : class, new()
        {
            /// <summary>
            /// Static field initializers run before this static constructor body, so Pool is
            /// already built when it is registered.
            /// </summary>
            static PoolSingleton()
            {
                objectPools.Add(Pool);
            }

            /// <summary>
            /// Pools made here have no take, recycle or destroy delegates, so Clear simply drops
            /// the idle objects.
            /// </summary>
            public static ObjectPool<T> Pool = new ObjectPool<T>(() => { return new T(); }, null, null, null);
        }

        public static int GetCount<T>() where T : class, new() => PoolSingleton<T>.Pool.Count;

        /// <summary>
        /// 获取一个对象
        /// </summary>
        /// <returns></returns>
        public static T TakeOne<T>() where T : class, new() => PoolSingleton<T>.Pool.TakeOne();

        /// <summary>
        /// 获取一个对象，并在超出范围后回收
        /// </summary>
        public static ObjectPool<T>.Scope TakeScope<T>() where T : class, new() => PoolSingleton<T>.Pool.TakeScope();

        /// <summary>
        /// 回收一个可用的对象
        /// </summary>
        public static void Recycle<T>(T obj) where T : class, new() => PoolSingleton<T>.Pool.Recycle(obj);

        /// <summary>
        /// 清空对象池
        /// </summary>
        public static void Clear<T>() where T : class, new() => PoolSingleton<T>.Pool.Clear();

        /// <summary>
        /// Empties every registered pool but leaves each one registered for reuse.
        /// </summary>
        public static void Clean()
        {
            foreach (var item in objectPools)
            {
                item.Clear();
            }
        }
    }

    public class ObjectPool<T> : IObjectPool<T> where T : class
    {
        /// <summary>
        /// Counts calls, not objects: it goes up by one per TakeOne, down by one per non-null
        /// Recycle, and to zero on Clear. For example, three takes and one return give 2.
        /// </summary>
        protected int takeCount;
        protected Func<T> createMethod;
        protected Action<T> takeMethod;
        protected Action<T> recycleMethod;
        protected Action<T> destoryMethod;
        private Queue<T> objs = new Queue<T>();
        public int Count => objs.Count;

        public int TakeCount => takeCount;

        public ObjectPool(Func<T> createMethod)
        {
            this.createMethod = createMethod;
        }

        public ObjectPool(Func<T> createMethod, Action<T> takeMethod, Action<T> recycleMethod, Action<T> destoryMethod = null) : this(createMethod)
        {
            this.takeMethod = takeMethod;
            this.recycleMethod = recycleMethod;
            this.destoryMethod = destoryMethod;
        }

        public virtual T TakeOne()
        {
            takeCount++;
            if (objs.Count <= 0)
            {
                // Freshly created objects skip IPoolObject.OnTake and the take delegate; only
                // objects coming out of the queue receive them.
                return createMethod.Invoke();
            }

            var obj = objs.Dequeue();

            //使用自己实现的接口初始化
            if (obj is IPoolObject poolObject)
                poolObject.OnTake();

            takeMethod?.Invoke(obj);
            return obj;
        }

        public Scope TakeScope()//取出对象并提供用于回收的接口
        {
            return new Scope(this);
        }

        public Scope TakeScope(out T value)//取出对象并提供用于回收的接口
        {
            value = TakeOne();
            return new Scope(this, value);
        }

        public struct Scope : IDisposable
        {
            private ObjectPool<T> pool;
            private T t;
            public Scope(ObjectPool<T> pool)
            {
                this.pool = pool;
                this.t = default;
            }

            public Scope(ObjectPool<T> pool, T value)
            {
                this.pool = pool;
                this.t = value;
            }

            /// <summary>
            /// Takes an object from the pool the first time it is read. Dispose recycles it only if
            /// one was taken, and clears the pool reference either way.
            /// </summary>
            public T Object => t ?? (t = pool.TakeOne());
            public void Dispose()
            {
                if (t == null)
                {
                    pool = null;
                    return;
                }

                pool.Recycle(t);
                t = default;
                pool = null;
            }
        }

        public virtual void Recycle(T obj)
        {
            if (obj == null)
                return;

            //使用自己实现的接口初始化
            if (obj is IPoolObject poolObject)
                poolObject.OnRecycle();

            recycleMethod?.Invoke(obj);

            takeCount--;

            objs.Enqueue(obj);
        }

        /// <summary>
        /// Each destroy call is wrapped so that a failure is logged and the remaining objects are
        /// still destroyed; the queue is then replaced by a new empty one.
        /// </summary>
        public virtual void Clear()
        {
            takeCount = 0;
            foreach (var item in objs)
            {
                try
                {
                    destoryMethod?.Invoke(item);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            objs = new Queue<T>();
        }
    }
}
