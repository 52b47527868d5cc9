/*
 * Holds an asset path and caches the asset loaded from it. Reading Value loads it synchronously on
 * first use, Preload starts an asynchronous load whose completion fills the same cache, and
 * Release empties the cache so the next access loads again.
 */
using UnityEngine;

namespace FrameworkNs.AssetNs
{
    public class Asset<T> where T:Object
    {
        public Asset(string path)
        {
            this.path = path;
        }

        private bool isload;
        private T value;

        public T Value
        {
            get
            {
                if (isload)
                {
                    return value;
                }
                Load();
                return value;
            }
        }

        private string path;

        private void Load()
        {
            if (isload)
            {
                return;
            }

            // The flag is set before loading, so a null result stays cached and is not retried
            // until Release.
            isload = true;
            value = Framework.AssetMgr.LoadAsset<T>(path);
        }

        public AsyncOperate Preload(System.Action<T> onCompleted = null)
        {
            if (isload)
            {
                onCompleted?.Invoke(value);
                // Already loaded, so the callback runs now and no operation is returned; callers
                // must accept null.
                return null;
            }

            var assetAsyncOperation = Framework.AssetMgr.LoadAssetAsync<T>(path);
            // Added ahead of the caller's callback so the cache is filled by the time that
            // callback runs.
            assetAsyncOperation.AddCallback(OnLoadCompleted);
            if (onCompleted != null)
            {
                assetAsyncOperation.AddCallback(operate => { onCompleted(operate.Asset); });
            }

            return assetAsyncOperation;
        }

        private void OnLoadCompleted(AssetAsyncOperate<T> assetAsyncOperate)
        {
            value = assetAsyncOperate.Asset;
            isload = true;
        }

        public void Release()
        {
            isload = false;
            value = default;
        }
    }
}
