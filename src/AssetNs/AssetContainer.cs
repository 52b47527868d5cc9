/*
 * Lazily loading caches of Unity assets, keyed by the keys their virtual references carry, in a
 * one-key and a two-key form. The constructor indexes each reference into a dictionary of mutable
 * Item entries. Nothing is loaded until a lookup or an enumeration asks for it; then the injected
 * loader loads the reference's VirtualPath and the result is kept in the Item. In the two-key form
 * each Item sits in both dictionaries, so a load made through either key is seen through the
 * other. ClearAssets unloads the cached assets and empties the container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.AssetNs
{
    public sealed class AssetContainer<TKey, TAsset, TVirtualReference>
        where TAsset : UnityEngine.Object
        where TVirtualReference : struct, IAssetVirtualReference<TKey>
    {
        /// <summary>
        /// Kept as a class so that caching Asset updates the same entry the dictionary holds, and
        /// can happen inside a foreach over that dictionary without modifying the collection.
        /// </summary>
        private class Item
        {
            public TVirtualReference VirtualReference;
            public TAsset Asset;
        }

        private readonly IAssetLoader assetLoader;
        private readonly Dictionary<TKey, Item> assets = new Dictionary<TKey, Item>();

        public AssetContainer(IReadOnlyList<TVirtualReference> assetVirtualReferences, IAssetLoader assetLoader)
        {
            this.assetLoader = assetLoader;

            for (var i = 0; i < assetVirtualReferences.Count; i++)
            {
                var assetVirtualReference = assetVirtualReferences[i];
                // Indexer assignment: if two references share a key, the later one replaces the
                // earlier without error.
                this.assets[assetVirtualReference.Key] = new Item() { VirtualReference = assetVirtualReference };
            }
        }

        public bool TryGetVirtualReference(TKey key, out TVirtualReference virtualReference)
        {
            if (this.assets.TryGetValue(key, out var item))
            {
                virtualReference = item.VirtualReference;
                return true;
            }

            virtualReference = default;
            return false;
        }

        public bool TryGetAsset(TKey key, out TAsset asset)
        {
            if (!assets.TryGetValue(key, out var item))
            {
                asset = default;
                return false;
            }

            // Unity's bool conversion is false for a null or destroyed object, so a destroyed
            // cached asset is reloaded rather than returned.
            if (item.Asset)
            {
                asset = item.Asset;
                return true;
            }

            asset = item.Asset = assetLoader.Load<TAsset>(item.VirtualReference.VirtualPath);
            // Returns true only if the load produced a live object; a failed load leaves the Item
            // empty, so the next call tries again.
            return asset;
        }

        public TAsset GetAsset(TKey key)
        {
            return this.TryGetAsset(key, out var asset) ? asset : default;
        }

        /// <summary>
        /// Drops the cached asset from every entry, unloading it through the loader only when
        /// unloadAssets is true, then removes all entries, so later lookups return false until a
        /// new container is built.
        /// </summary>
        public void ClearAssets(bool unloadAssets = true)
        {
            foreach (var (_, item) in assets)
            {
                if (unloadAssets && item.Asset)
                {
                    assetLoader.Unload(item.Asset);
                }

                item.Asset = null;
            }

            assets.Clear();
        }

        public IEnumerable<TVirtualReference> GetVirtualReferences()
        {
            // Deferred iterator; the order follows the dictionary, not necessarily the input list.
            foreach (var kv in this.assets)
            {
                yield return kv.Value.VirtualReference;
            }
        }

        /// <summary>
        /// Loads each uncached asset as the caller advances, so a partial enumeration loads only
        /// the entries it reaches; failed loads are yielded as null.
        /// </summary>
        public IEnumerable<TAsset> GetAssets()
        {
            foreach (var (_, item) in assets)
            {
                if (!item.Asset)
                {
                    item.Asset = assetLoader.Load<TAsset>(item.VirtualReference.VirtualPath);
                }

                yield return item.Asset;
            }
        }
    }

    public sealed class AssetContainer<TKey1, TKey2, TAsset, TVirtualReference>
        where TAsset : UnityEngine.Object
        where TVirtualReference : struct, IAssetVirtualReference<TKey1>, IAssetVirtualReference<TKey2>
    {
        /// <summary>
        /// Stores both keys so that one key can be translated to the other by TryGetKey1 and
        /// TryGetKey2.
        /// </summary>
        private class Item
        {
            public TKey1 Key1;
            public TKey2 Key2;
            public TVirtualReference VirtualReference;
            public TAsset Asset;
        }

        private readonly IAssetLoader assetLoader;
        private readonly Dictionary<TKey1, Item> assets1 = new Dictionary<TKey1, Item>();
        private readonly Dictionary<TKey2, Item> assets2 = new Dictionary<TKey2, Item>();

        public AssetContainer(IReadOnlyList<TVirtualReference> assetVirtualReferences, IAssetLoader assetLoader)
        {
            this.assetLoader = assetLoader;

            for (var i = 0; i < assetVirtualReferences.Count; i++)
            {
                var assetVirtualReference = assetVirtualReferences[i];
                // The casts pick which of the two IAssetVirtualReference Key implementations to
                // read, since the struct implements both.
                var key1 = ((IAssetVirtualReference<TKey1>)assetVirtualReference).Key;
                var key2 = ((IAssetVirtualReference<TKey2>)assetVirtualReference).Key;
                var item = new Item()
                {
                    Key1 = key1,
                    Key2 = key2,
                    VirtualReference = assetVirtualReference
                };
                // A duplicate Key1 or Key2 replaces the earlier mapping for that key only; the
                // earlier Item may then stay reachable through its other key.
                this.assets1[key1] = item;
                this.assets2[key2] = item;
            }
        }

        /// <summary>
        /// The overloads are chosen by key type; if TKey1 and TKey2 are the same type, calls to
        /// these overloads become ambiguous at the call site.
        /// </summary>
        public bool TryGetVirtualReference(TKey1 key, out TVirtualReference virtualReference)
        {
            if (this.assets1.TryGetValue(key, out var item))
            {
                virtualReference = item.VirtualReference;
                return true;
            }

            virtualReference = default;
            return false;
        }

        public bool TryGetVirtualReference(TKey2 key, out TVirtualReference virtualReference)
        {
            if (this.assets2.TryGetValue(key, out var item))
            {
                virtualReference = item.VirtualReference;
                return true;
            }

            virtualReference = default;
            return false;
        }

        public bool TryGetAsset(TKey1 key, out TAsset asset)
        {
            if (!assets1.TryGetValue(key, out var item))
            {
                asset = default;
                return false;
            }

            if (item.Asset)
            {
                asset = item.Asset;
                return true;
            }

            item.Asset = asset = assetLoader.Load<TAsset>(item.VirtualReference.VirtualPath);
            return asset;
        }

        public bool TryGetAsset(TKey2 key, out TAsset asset)
        {
            if (!assets2.TryGetValue(key, out var item))
            {
                asset = default;
                return false;
            }

            if (item.Asset)
            {
                asset = item.Asset;
                return true;
            }
            
            item.Asset = asset = assetLoader.Load<TAsset>(item.VirtualReference.VirtualPath);
            return asset;
        }

        public bool TryGetKey1(TKey2 key2, out TKey1 key1)
        {
            if (assets2.TryGetValue(key2, out var item))
            {
                key1 = item.Key1;
                return true;
            }

            key1 = default;
            return false;
        }

        public bool TryGetKey2(TKey1 key1, out TKey2 key2)
        {
            if (assets1.TryGetValue(key1, out var item))
            {
                key2 = item.Key2;
                return true;
            }

            key2 = default;
            return false;
        }

        public TAsset GetAsset(TKey1 key)
        {
            return this.TryGetAsset(key, out var asset) ? asset : default;
        }
        
        public TAsset GetAsset(TKey2 key)
        {
            return this.TryGetAsset(key, out var asset) ? asset : default;
        }
        
        public void ClearAssets(bool unloadAssets = true)
        {
            // Unloads through the Key1 dictionary, then empties both dictionaries so the two
            // indexes stay in step.
            foreach (var (_, item) in assets1)
            {
                if (unloadAssets && item.Asset)
                {
                    assetLoader.Unload(item.Asset);
                }

                item.Asset = null;
            }

            assets1.Clear();
            assets2.Clear();
        }

        public IEnumerable<TVirtualReference> GetVirtualReferences()
        {
            foreach (var kv in this.assets1)
            {
                yield return kv.Value.VirtualReference;
            }
        }

        public IEnumerable<TAsset> GetAssets()
        {
            // Enumerates by Key1 and loads lazily, as in the one-key form.
            foreach (var (_, item) in assets1)
            {
                if (!item.Asset)
                {
                    item.Asset = assetLoader.Load<TAsset>(item.VirtualReference.VirtualPath);
                }

                yield return item.Asset;
            }
        }
    }
}
