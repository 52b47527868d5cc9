/*
 * Base for singleton asset tables that hold an ordered list of virtual references and load their
 * assets on demand. Nothing happens until the first public call or index creation runs Wakeup,
 * which takes the loader from Framework.AssetMgr and calls the subclass's OnWakeup. Init then
 * replaces the item list, rebuilds every registered index and calls OnInit. Indexes made by
 * CreateTableIndex map a key derived from each reference to the shared Item, so an asset loaded
 * through an index is also cached for the table's enumerations.
 */
using System.Collections.Generic;
using System;
using FrameworkNs.UtilitiesNs;
using UnityEngine;

namespace FrameworkNs.AssetNs
{
    public abstract partial class AssetTable<TAsset, TAssetVirtualReference>: ISingleton
        where TAsset : UnityEngine.Object
        where TAssetVirtualReference : IAssetVirtualReference
    {
        /// <summary>
        /// Shared by the list and every index, so a cached Asset is visible from all of them.
        /// </summary>
        private class Item
        {
            public TAssetVirtualReference VirtualReference;
            public TAsset Asset;
        }
        
        private readonly List<Item> items = new List<Item>();
        private readonly List<IAssetTableIndex> tableIndices = new List<IAssetTableIndex>();

        private bool isWakeup = false;
        private IAssetLoader assetLoader;

        protected abstract void OnWakeup();

        /// <summary>
        /// Idempotent: the flag is set before OnWakeup runs, so a call back into a public method
        /// from OnWakeup returns here instead of recursing.
        /// </summary>
        protected void Wakeup()
        {
            if (isWakeup)
            {
                return;
            }

            isWakeup = true;
            // Replaces any loader given earlier through SetAssetLoader, so that method only sticks
            // when it is called after wake-up.
            assetLoader = Framework.AssetMgr.AssetLoader;
            this.OnWakeup();
        }

        protected void Init(IList<TAssetVirtualReference> assetVirtualReferences)
        {
            // Clears before refilling, so Init replaces items rather than appending; with an empty
            // list, the table and every index become empty.
            items.Clear();
            var count = assetVirtualReferences.Count;
            CollectionUtility.ExpansionCapacity(items, count);
            for (var i = 0; i < count; i++)
            {
                var assetVirtualReference = assetVirtualReferences[i];
                items.Add(new Item() { VirtualReference = assetVirtualReference });
            }

            // Indexes hold their own dictionaries built from items, so they must be rebuilt here
            // or they would keep returning the old entries.
            foreach (var tableIndex in tableIndices)
            {
                tableIndex.Rebuild();
            }

            this.OnInit();
        }

        public void SetAssetLoader(IAssetLoader assetLoader) => this.assetLoader = assetLoader;

        public IEnumerable<TAssetVirtualReference> GetVirtualReferences()
        {
            // Because this is an iterator, the wake-up check runs on the first MoveNext, not when
            // the method is called.
            if (!isWakeup)
            {
                this.Wakeup();
            }
            
            foreach (var item in this.items)
            {
                yield return item.VirtualReference;
            }
        }

        public IEnumerable<TAsset> GetAssets()
        {
            if (!isWakeup)
            {
                this.Wakeup();
            }
            
            // A load that yields null, or finds no loader set, is returned as null and retried on
            // the next pass.
            foreach (var item in this.items)
            {
                if (!item.Asset)
                {
                    this.Load(item);
                }

                yield return item.Asset;
            }
        }

        /// <summary>
        /// With a null condition, this behaves like GetAssets.
        /// </summary>
        public IEnumerable<TAsset> GetAssetsWhenReference(Func<TAssetVirtualReference, bool> condition = null)
        {
            if (!isWakeup)
            {
                this.Wakeup();
            }
            
            if (condition == null)
            {
                foreach (var item in this.items)
                {
                    if (!item.Asset)
                    {
                        this.Load(item);
                    }

                    yield return item.Asset;
                }
            }
            else
            {
                foreach (var item in this.items)
                {
                    // The condition sees only the reference, so items it rejects are never loaded.
                    if (condition(item.VirtualReference))
                    {
                        if (!item.Asset)
                        {
                            this.Load(item);
                        }

                        yield return item.Asset;
                    }
                }
            }
        }
        
        public IEnumerable<TAsset> GetAssetsWhenAsset(Func<TAsset, bool> condition = null)
        {
            if (!isWakeup)
            {
                this.Wakeup();
            }
            
            if (condition == null)
            {
                foreach (var item in this.items)
                {
                    if (!item.Asset)
                    {
                        this.Load(item);
                    }

                    yield return item.Asset;
                }
            }
            else
            {
                foreach (var item in this.items)
                {
                    // Every item is loaded before it is tested, since the condition needs the
                    // asset itself.
                    if (!item.Asset)
                    {
                        this.Load(item);
                    }
                
                    if (condition(item.Asset))
                    {
                        yield return item.Asset;
                    }
                }
            }
        }

        protected IAssetTableIndex<TKey> CreateTableIndex<TKey>(Func<TAssetVirtualReference, TKey> keyGetter)
        {
            if (!isWakeup)
            {
                this.Wakeup();
            }
            
            // The index builds its dictionary at once from the current items and is then kept up
            // to date by Init.
            var assetTableIndex = new AssetTableIndex<TKey>(this, this.items, keyGetter);
            this.tableIndices.Add(assetTableIndex);
            return assetTableIndex;
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnDispose()
        {
        }

        private void Load(Item item)
        {
            // Without a loader, the item stays empty instead of throwing.
            if (this.assetLoader != null)
            {
                item.Asset = this.assetLoader.Load<TAsset>(item.VirtualReference.VirtualPath);
            }
        }
        
        private sealed partial class AssetTableIndex<TKey>: IAssetTableIndex<TKey>
        {
            private readonly AssetTable<TAsset, TAssetVirtualReference> table;
            private readonly Dictionary<TKey, Item> dict;
            private readonly Func<TAssetVirtualReference, TKey> keyGetter;

            public AssetTableIndex(AssetTable<TAsset, TAssetVirtualReference> table, List<Item> items, Func<TAssetVirtualReference, TKey> keyGetter)
            {
                this.table = table;
                this.dict = new Dictionary<TKey, Item>(items.Count);
                this.keyGetter = keyGetter;
                this.Rebuild();
            }

            public void Rebuild()
            {
                this.dict.Clear();
                foreach (var item in this.table.items)
                {
                    // Indexer assignment: when items have equal keys, only the last one stays
                    // reachable through the index.
                    this.dict[this.keyGetter(item.VirtualReference)] = item;
                }
            }

            public TAsset this[TKey index] => this.Get(index);

            public bool TryGet(TKey key, out TAsset asset)
            {
                if (!this.dict.TryGetValue(key, out var item))
                {
                    asset = default;
                    return false;
                }

                if (item.Asset)
                {
                    asset = item.Asset;
                    return true;
                }

                // Loads through the table so its loader and caching rules apply; returns false
                // when that load produced nothing live.
                table.Load(item);
                asset = item.Asset;
                return asset;
            }

            public TAsset Get(TKey key)
            {
                // A missing key and a failed load both give null.
                return this.TryGet(key, out var asset) ? asset : null;
            }

            public bool TryGetVirtualReference(TKey key, out TAssetVirtualReference virtualReference)
            {
                if (this.dict.TryGetValue(key, out var item))
                {
                    virtualReference = item.VirtualReference;
                    return true;
                }

                virtualReference = default;
                return false;
            }

            /// <summary>
            /// Not filtered by this index; this is the same as enumerating the whole table.
            /// </summary>
            public IEnumerable<TAssetVirtualReference> GetVirtualReferences()
            {
                return this.table.GetVirtualReferences();
            }

            public IEnumerable<TAsset> GetAssets()
            {
                return this.table.GetAssets();
            }
        }

        public interface IAssetTableIndex<TKey> : IAssetTableIndex
        {
            public new TAsset this[TKey index] { get; }
            public bool TryGet(TKey key, out TAsset asset);
            public bool TryGet<TAsset2>(TKey key, out TAsset2 asset) where TAsset2: TAsset;
            public TAsset Get(TKey key);
            public bool TryGetVirtualReference(TKey key, out TAssetVirtualReference virtualReference);
            public IEnumerable<TAssetVirtualReference> GetVirtualReferences();
            public IEnumerable<TAsset> GetAssets();
        }
    }
}
