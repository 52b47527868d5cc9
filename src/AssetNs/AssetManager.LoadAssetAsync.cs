/*
 * Starts asynchronous asset loads for AssetManager, answering at once from the loaded-asset cache
 * and sharing one pending operation per path.
 */
using Object = UnityEngine.Object;

namespace FrameworkNs.AssetNs
{
    public partial class AssetManager
    {
        /// <summary>
        /// 异步加载: 已加载的直接完成, 正在加载的共用同一个操作
        /// </summary>
        /// <param name="path">资源路径</param>
        /// <typeparam name="T">泛型</typeparam>
        /// <returns></returns>
        public AssetAsyncOperate<T> LoadAssetAsync<T>(string path) where T : Object
        {
            Object loadedAsset = null;
            // An empty path, or a path already in the cache, gets an operation that is finished at
            // once; an empty path or a cached asset that is not a T gives a null asset.
            if (string.IsNullOrEmpty(path) || loadedAssetDict.TryGetValue(path, out loadedAsset))
            {
                return new InternalAsset<T>(path, loadedAsset as T);
            }

            // A pending load is reused only when it was started with the same T; another T starts
            // a new load that replaces this path's entry.
            if (loadAssetAsyncOperation.TryGetValue(path, out var operation) && operation is AssetAsyncOperate<T> loading)
            {
                return loading;
            }

            var assetAsyncOperate = assetLoader.LoadAsync<T>(path);
            loadAssetAsyncOperation[path] = assetAsyncOperate;
            assetAsyncOperate.AddCancelCallback(OnCancelLoad);
            assetAsyncOperate.AddCallback(LoadCompleted);
            return assetAsyncOperate;
        }
    }
}
