/*
 * Runs an optional action when built and a stored callback on Dispose, so a using block can
 * bracket work with paired enter and exit steps.
 */
using System;
using UnityEngine;

namespace FrameworkNs
{
    public struct ActionScope : IDisposable
    {
        Action dispose;
        public ActionScope(Action action, Action dispose)
        {
            this.dispose = dispose;
            action?.Invoke();
        }

        public ActionScope(Action dispose)
        {
            this.dispose = dispose;
            return;
        }

        public void Dispose()
        {
            dispose?.Invoke();
        }
    }
}
