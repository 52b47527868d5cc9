/*
 * Implements IAssetLoader on Unity's Resources API, turning project-style paths into Resources
 * paths by cutting off everything from the last dot.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using FrameworkNs.IoC;
using UnityEngine.SceneManagement;

namespace FrameworkNs.AssetNs
{
    [Service(true, typeof(IAssetLoader))]
    public partial class ResourcesLoader : IAssetLoader
    {
        public T Load<T>(string path) where T : UnityEngine.Object
        {
            // For example, "UI/Icons/sword.png" becomes "UI/Icons/sword"; a dot anywhere, even in
            // a folder name, is treated as the start of the extension.
            var index = path.LastIndexOf('.');
            if (index >= 0)
            {
                path = path[..index];
            }
            
            return Resources.Load<T>(path);
        }

        public AssetAsyncOperate<T> LoadAsync<T>(string path) where T : UnityEngine.Object
        {
            var resourcesPath = path;
            var index = path.LastIndexOf('.');
            if (index >= 0)
            {
                resourcesPath = path[..index];
            }
            
            // The operation keeps the caller's original path while loading from the stripped one,
            // so its Path matches the key the caller used.
            return new UnityResourcesAsyncOperate<T>(path, resourcesPath);
        }
        
        public void Unload(UnityEngine.Object asset)
        {
            Resources.UnloadAsset(asset);
        }

        private partial class UnityResourcesAsyncOperate<T> : AssetAsyncOperate<T> where T: UnityEngine.Object
        {
            private ResourceRequest resourceRequest;

            public UnityResourcesAsyncOperate(string path, string resourcesPath) : base(path)
            {
                // The request starts at construction, and the completion handler is attached right
                // after.
                resourceRequest = Resources.LoadAsync<T>(resourcesPath);
                resourceRequest.completed += OnLoadResCompleted;
            }
        }
    }
}
