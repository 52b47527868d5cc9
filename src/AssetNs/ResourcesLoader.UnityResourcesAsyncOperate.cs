/*
 * Finishes a Resources-backed operation with the request's asset cast to T, or null when the cast
 * fails.
 */
using UnityEngine;

namespace FrameworkNs.AssetNs
{
    public partial class ResourcesLoader
    {
        private partial class UnityResourcesAsyncOperate<T>
        {
            private void OnLoadResCompleted(AsyncOperation asyncOperation)
            {
                SetCompleted(resourceRequest.asset as T);
            }
        }
    }
}
