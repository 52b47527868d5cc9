using System;

namespace FrameworkNs
{
    /// <summary>
    /// 锁定器
    /// </summary>
    public interface ILogicLock
    {
        /// <summary>
        /// Raised with the new locked state; Lock and Unlock take a locker object each.
        /// </summary>
        event Action<bool> LockStateChanged;

        /// <summary>
        /// 是否锁定
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// 锁定
        /// </summary>
        void Lock(object locker);

        /// <summary>
        /// 解锁
        /// </summary>
        void Unlock(object locker);

        /// <summary>
        /// 重置
        /// </summary>
        void ResetLock();
    }
}
