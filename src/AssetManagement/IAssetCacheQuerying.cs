namespace Lanvivia.AssetManagement
{
    /// <summary>
    /// Finds an asset by name in a cache of loaded assets.
    /// </summary>
    public interface IAssetCacheQuerying
    {
        TAsset GetAsset<TAsset>(string assetName) where TAsset : UnityEngine.Object;
    }
}
