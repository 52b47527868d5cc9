/*
 * Receives notification when it takes or releases a lock.
 */
namespace FrameworkNs
{
    public interface ILocker
    {
        void OnLock();
        void OnUnlock();
    }
}
