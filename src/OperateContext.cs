/*
 * Collects pending async operations and offers a coroutine that polls them once per frame,
 * dropping each one as it reports done, until none remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs
{
    public class OperateContext
    {
        protected List<AsyncOperate> asyncOperates = new List<AsyncOperate>();

        internal bool HasAsyncOperate => asyncOperates.Count > 0;

        public void AddAsyncOperate(AsyncOperate asyncOperate)
        {
            // Null operations are ignored, so HasAsyncOperate counts only real ones.
            if (asyncOperate == null)
                return;
            asyncOperates.Add(asyncOperate);
        }

        internal IEnumerator WaitAllAsyncOperate()
        {
            // Operations added while waiting are picked up by later passes; an empty list ends the
            // coroutine without yielding.
            while (asyncOperates.Count > 0)
            {
                for (var i = 0; i < asyncOperates.Count; i++)
                {
                    if (asyncOperates[i].IsDone)
                    {
                        asyncOperates.RemoveAt(i);
                        // Steps back so the element shifted into slot i is checked too.
                        i--;
                    }
                }

                yield return null;
            }
        }
    }
}
