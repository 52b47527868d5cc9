/*
 * Pooled base for event arguments: T names the concrete subclass so each has its own static pool;
 * Get takes an instance, and either Recycle returns it to the pool, running OnRecycle to reset it.
 */
using System;

namespace FrameworkNs.EventNs
{
    public class EventArgs<T> : IEventArgs, IEventCatego where T : EventArgs<T>, new()
    {
        private static readonly PoolNs.ObjectPool<T> pool = new PoolNs.ObjectPool<T>(() => new T(), null, t => t.OnRecycle());

        public static T Get()
        {
            return pool.TakeOne();
        }

        public static void Recycle(T value)
        {
            pool.Recycle(value);
        }

        public void Recycle()
        {
            pool.Recycle((T)this);
        }

        protected virtual void OnRecycle()
        {
        }
    }
}
