using Lanvivia.DataManagement;

namespace Lanvivia.Data.ApplicationData
{
    /// <summary>
    /// One record of the application's settings shown to the user, found by its id.
    /// </summary>
    public class DataStorageShowSettingsToUser : ApplicationDataStorageNode
    {
        public string id;

        public override string GetDisplayName(int index, DataStorageNode[] nodeList)
        {
            return id;
        }
    }
}
