/*
 * Task that starts and invokes onCompleted once it has finished.
 */
using System;

namespace FrameworkNs.SequencedTaskNs
{
    public interface ISequencedTask
    {
        void Start(Action onCompleted);
    }
}
