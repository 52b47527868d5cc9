/*
 * LogicLock stays locked while any holder object is present in its set, and raises
 * LockStateChanged only on transitions between unlocked and locked. Holders that implement ILocker
 * are told when they are added or released; Locker is such a holder that records the state in a
 * flag and carries a name. The + and - operators are shorthand for Lock and Unlock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs
{
    public class Locker : ILocker
    {
        [SerializeField]
        string name;
        [SerializeField]
        bool isLock;
        public string Name => name;
        public bool IsLock => isLock;

        public Locker()
        {
            this.name = string.Empty;
        }
        public Locker(string name)
        {
            this.name = name;
        }
        public void OnLock()
        {
            isLock = true;
        }

        public void OnUnlock()
        {
            isLock = false;
        }
    }
    public sealed class LogicLock : ILogicLock
    {
        /// <summary>
        /// Created on first Lock; null and empty both mean unlocked.
        /// </summary>
        HashSet<object> lockers;
        public bool IsLocked => lockers != null && lockers.Count > 0;

        public event Action<bool> LockStateChanged;
        public void Lock(object locker)
        {
            if (lockers == null)
                lockers = new HashSet<object>();
            // A holder already present is ignored, so locking twice with the same object needs
            // only one Unlock.
            if (lockers.Add(locker) == false)
            { return; }
            if (locker is ILocker l)
                l.OnLock();
            // Only the first holder raises true; Unlock raises false only when the last one
            // leaves.
            if (lockers.Count == 1)
                LockStateChanged?.Invoke(true);
        }
        public void Unlock(object locker)
        {
            if (lockers == null)
                return;
            if (lockers.Remove(locker) == false)
                return;
            if (locker is ILocker l)
                l.OnUnlock();
            if (lockers.Count == 0)
                LockStateChanged?.Invoke(false);

        }

        /// <summary>
        /// Releases every ILocker holder and clears all; raises false even when nothing was held,
        /// but not when no lock was ever taken.
        /// </summary>
        public void ResetLock()
        {
            if (lockers == null)
                return;
            foreach (var item in lockers)
            {
                if (item is ILocker l)
                    l.OnUnlock();
            }
            lockers.Clear();
            LockStateChanged?.Invoke(false);
        }

        /// <summary>
        /// Allows logicLock += holder; the same instance is returned, so the assignment keeps the
        /// reference.
        /// </summary>
        public static LogicLock operator +(LogicLock logicLock, object locker)
        {
            logicLock.Lock(locker);
            return logicLock;
        }
        public static LogicLock operator -(LogicLock logicLock, object locker)
        {
            logicLock.Unlock(locker);
            return logicLock;
        }
    }

}
