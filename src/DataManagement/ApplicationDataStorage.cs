using System;

namespace Lanvivia.DataManagement
{
    /// <summary>
    /// Storage component for application data sheets.
    /// </summary>
    public class ApplicationDataStorage : DataStorage
    {
        public override Type AssetType
        {
            get
            {
                return typeof(ApplicationDataStorageAsset);
            }
        }
    }
}
