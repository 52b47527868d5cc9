/*
 * Adds to an asset table's key index a typed lookup on top of its plain TryGet.
 */
namespace FrameworkNs.AssetNs
{
    public abstract partial class AssetTable<TAsset, TAssetVirtualReference>
    {
        public interface IAssetTableIndex
        {
            void Rebuild();
        }

        private sealed partial class AssetTableIndex<TKey>
        {
            public bool TryGet<TAsset2>(TKey key, out TAsset2 asset) where TAsset2 : TAsset
            {
                // A key that is found but whose asset is not a TAsset2 still reports false with a
                // default asset.
                if (this.TryGet(key, out TAsset rawAsset) && rawAsset is TAsset2 asset2)
                {
                    asset = asset2;
                    return true;
                }

                asset = default;
                return false;
            }
        }
    }
}
