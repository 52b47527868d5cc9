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
            var index = path.LastIndexOf('.');
            if (index >= 0)
            {
                path = path[..index];
            }
            
            return Resources.Load<T>(path);
        }

        public AssetAsyncOperate<T> LoadAsync<T>(string path) where T : UnityEngine.Object
        {
            var index = path.LastIndexOf('.');
            if (index >= 0)
            {
                path = path[..index];
            }
            
            return new UnityResourcesAsyncOperate<T>(path);
        }
        
        public void Unload(UnityEngine.Object asset)
        {
            Resources.UnloadAsset(asset);
        }

        private partial class UnityResourcesAsyncOperate<T> : AssetAsyncOperate<T> where T: UnityEngine.Object
        {
            private ResourceRequest resourceRequest;

            public UnityResourcesAsyncOperate(string path) : base(path)
            {
                resourceRequest = Resources.LoadAsync<T>(path);
                resourceRequest.completed += OnLoadResCompleted;
            }
        }
    }
}
