/*
 * Loads Unity assets through an injected IAssetLoader and keeps path-to-asset bookkeeping for
 * async loads. Paths with an async load in flight are held in loadAssetAsyncOperation, and the
 * synchronous LoadAsset refuses them until LoadCompleted or OnCancelLoad removes the path.
 * LoadCompleted records each finished async load in two dictionaries, path to asset and asset to
 * path, which UnloadAsset and UnloadAllAsset use to forget and unload assets. Synchronous loads go
 * straight to the loader and are not recorded.
 */
using System;
using System.Collections.Generic;
using FrameworkNs.IoC;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

namespace FrameworkNs.AssetNs
{
    /// <summary>
    /// unity资源加载器,复杂场景，建议该类替换为自己的
    /// </summary>
    [Service(true)]
    public partial class AssetManager
    {
        private ILogger logger => UnityEngine.Debug.unityLogger;
        
        /// <summary>
        /// Filled by the IoC container; every load and unload in this class goes through it, so it
        /// must be set before use.
        /// </summary>
        [DependencyInjection]
        private IAssetLoader assetLoader;
        public IAssetLoader AssetLoader => assetLoader;
        
        /// <summary>
        /// 预加载的资源字典[path: asset]
        /// </summary>
        private Dictionary<string, object> loadAssetAsyncOperation = new Dictionary<string, object>();
        /// <summary>
        /// Paired with loadedAssetPathDict as a two-way map; a failed async load leaves its path
        /// mapped to null here, with no reverse entry.
        /// </summary>
        private Dictionary<string, Object> loadedAssetDict = new Dictionary<string, Object>();
        private Dictionary<Object, string> loadedAssetPathDict = new Dictionary<Object, string>();

        #region 外部接口方法

        internal AssetManager()
        {
        }

        /// <summary>
        /// 同步加载资源
        /// </summary>
        /// <param name="path">资源路径</param>
        /// <typeparam name="T">泛型</typeparam>
        /// <returns></returns>
        public T LoadAsset<T>(string path) where T : Object
        {
            // 检查path
            if (string.IsNullOrEmpty(path)) return null;
            //检查该资源是否正在异步预加载，如果是，提示异步加载未完成，无法同步加载
            if (loadAssetAsyncOperation.ContainsKey(path))
            {
                // Returns null rather than waiting, since the async result is not available yet.
                logger.LogError("Archive", $"无法同步加载正在进行异步加载的资源[{path}]");
                return null;
            }
            
            return assetLoader.Load<T>(path);
        }

        /// <summary>
        /// 异步加载
        /// </summary>
        /// <param name="path">资源路径</param>
        /// <param name="callback">资源加载完毕后，回调</param>
        /// <typeparam name="T">泛型</typeparam>
        /// <returns></returns>
        public AssetAsyncOperate<T> LoadAssetAsync<T>(string path, Action<T> callback) where T : Object
        {
            // Both callback overloads start the load through the single-argument overload and only
            // add a listener, so a null callback still starts the load.
            var assetAsyncOperate = this.LoadAssetAsync<T>(path);
            if (callback != null)
            {
                assetAsyncOperate.AddCallback((operate) => callback?.Invoke(operate.Asset));
            }

            return assetAsyncOperate;
        }
        
        /// <summary>
        /// 异步加载
        /// </summary>
        /// <param name="path">资源路径</param>
        /// <param name="callback">资源加载完毕后，回调</param>
        /// <typeparam name="T">泛型</typeparam>
        /// <returns></returns>
        public AssetAsyncOperate<T> LoadAssetAsync<T>(string path, AssetLoadedDel<T> callback) where T : Object
        {
            var assetAsyncOperate = this.LoadAssetAsync<T>(path);
            if (callback != null)
            {
                assetAsyncOperate.AddCallback(callback);
            }

            return assetAsyncOperate;
        }
        
        /// <summary>
        /// 卸载资源
        /// </summary>
        /// <param name="asset">资源</param>
        public void UnloadAsset(Object asset)
        {
            // An asset that is not recorded is still passed to the loader to unload; only the
            // bookkeeping is skipped.
            if (this.loadedAssetPathDict.TryGetValue(asset, out var path))
            {
                loadedAssetPathDict.Remove(asset);
                loadedAssetDict.Remove(path);
            }

            assetLoader.Unload(asset);
        }

        /// <summary>
        /// 游戏运行时, 卸载所有asset
        /// 警告: 该方法将会卸载所有 Asset，请确认没有正在被使用的Asset再执行此操作
        /// </summary>
        public void UnloadAllAsset()
        {
            foreach (var kv in loadedAssetDict)
            {
                // Skips paths that failed loads mapped to null, and assets that are already
                // destroyed.
                if (kv.Value)
                {
                    assetLoader.Unload(kv.Value);
                }
            }

            this.loadedAssetDict.Clear();
            this.loadedAssetPathDict.Clear();
        }

        #endregion

        #region 辅助内部方法

        private void OnCancelLoad<T>(AssetAsyncOperate<T> assetAsyncOperate) where T : Object
        {
            loadAssetAsyncOperation.Remove(assetAsyncOperate.Path);
        }

        private void LoadCompleted<T>(AssetAsyncOperate<T> assetAsyncOperate) where T : Object
        {
            // Removing the path first lets synchronous LoadAsset accept it again.
            loadAssetAsyncOperation.Remove(assetAsyncOperate.Path);
            if (assetAsyncOperate.IsValidAsset)
            {
                loadedAssetDict[assetAsyncOperate.Path] = assetAsyncOperate.Asset;
                loadedAssetPathDict[assetAsyncOperate.Asset] = assetAsyncOperate.Path;
            }
            else
            {
                loadedAssetDict[assetAsyncOperate.Path] = null;
            }
        }

        /// <summary>
        /// An operation that is complete at construction, wrapping an asset that is already at
        /// hand.
        /// </summary>
        private class InternalAsset<T> : AssetAsyncOperate<T> where T : UnityEngine.Object
        {
            public InternalAsset(string path, T asset) : base(path)
            {
                SetCompleted(asset);
            }
        }

        #endregion
    }
}
