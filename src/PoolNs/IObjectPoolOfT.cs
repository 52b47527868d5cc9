/*
 * Bridges the non-generic IObjectPool to typed pools through default interface members;
 * Recycle(object) ignores any object that is not a T.
 */
namespace FrameworkNs.PoolNs
{
    public interface IObjectPool<T> : IObjectPool
    {
        T TakeOne();

        void Recycle(T obj);

        object IObjectPool.TakeOne()
        {
            return TakeOne();
        }

        void IObjectPool.Recycle(object obj)
        {
            if (obj is T value)
                Recycle(value);
        }
    }
}
