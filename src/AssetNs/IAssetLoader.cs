/*
 * Loads Unity assets by path, synchronously or through an async operation whose completion
 * delegate receives that operation, and unloads them.
 */
using UnityEngine;

namespace FrameworkNs.AssetNs
{
    public delegate void AssetLoadedDel<T>(AssetAsyncOperate<T> assetAsyncOperate) where T : Object;

    public interface IAssetLoader
    {
        T Load<T>(string path) where T : Object;
        AssetAsyncOperate<T> LoadAsync<T>(string path) where T : Object;
        void Unload(Object asset);
    }
}
