namespace Lanvivia.AssetManagement
{
    /// <summary>
    /// Loads assets by name and keeps the loaded ones in its cache.
    /// </summary>
    public class AssetManager : Manager
    {
        /// <summary>
        /// A load in progress, or a group of loads that completes once every load under it has.
        /// </summary>
        public interface IHandle : Lanvivia.IHandle
        {
        }
    }
}
