/*
 * Yield instruction that holds a coroutine until IsDone is true, while Progress is read live from
 * the supplied IProgressValue.
 */
using UnityEngine;

namespace FrameworkNs
{
    public class ModuleLoadAsyncOperation : CustomYieldInstruction
    {
        private IProgressValue progressValue;

        public override bool keepWaiting => !IsDone;
        public float Progress => progressValue.Progress;
        /// <summary>
        /// IsDone starts true, so yielding a fresh instance continues at once unless IsDone is
        /// first set to false.
        /// </summary>
        public bool IsDone { get; set; } = true;

        public ModuleLoadAsyncOperation(IProgressValue progressValue)
        {
            this.progressValue = progressValue;
        }
    }
}
