/*
 * Asset reference given by a virtual path, with an optional typed key variant.
 */
namespace FrameworkNs.AssetNs
{
    public interface IAssetVirtualReference
    {
        string VirtualPath { get; }
    }

    public interface IAssetVirtualReference<TKey> : IAssetVirtualReference
    {
        TKey Key { get; }
    }
}
