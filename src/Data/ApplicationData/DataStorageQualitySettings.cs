using Lanvivia.DataManagement;

namespace Lanvivia.Data.ApplicationData
{
    /// <summary>
    /// One record of the application's quality settings, found by its id.
    /// </summary>
    public class DataStorageQualitySettings : ApplicationDataStorageNode
    {
        public string id;

        public override string GetDisplayName(int index, DataStorageNode[] nodeList)
        {
            return id;
        }
    }
}
