using Lanvivia.Collections.Generic;
using Lanvivia.Data.ApplicationData;

namespace Lanvivia.DataManagement
{
    /// <summary>
    /// Adds id-keyed lookups over two application data node types.
    /// </summary>
    public abstract class BaseUtilitiesDataManager : BaseDataManager
    {
        private Dictionary<string, DataStorageQualitySettings> cachedQualitySettingsData;

        private Dictionary<string, DataStorageShowSettingsToUser> cachedShowSettingsToUserData;

        protected BaseUtilitiesDataManager()
        {
        }

        public Dictionary<string, DataStorageQualitySettings> QualitySettingsData
        {
            get
            {
                // Built on first access and then cached for good. Reading it before the storage
                // holding these nodes has loaded throws, and storages loaded later are never
                // picked up.
                if (cachedQualitySettingsData == null)
                {
                    cachedQualitySettingsData = new Dictionary<string, DataStorageQualitySettings>();
                    var settings = GetApplicationDataStorage<DataStorageQualitySettings>();
                    foreach (var setting in settings)
                    {
                        // Ids come only from the first file that contains this node type.
                        cachedQualitySettingsData.Add(setting.id, setting);
                    }
                }
                
                return cachedQualitySettingsData;
            }
        }

        public Dictionary<string, DataStorageShowSettingsToUser> ShowSettingsToUserData
        {
            get
            {
                if (cachedShowSettingsToUserData == null)
                {
                    cachedShowSettingsToUserData = new Dictionary<string, DataStorageShowSettingsToUser>();
                    var settings = GetApplicationDataStorage<DataStorageShowSettingsToUser>();
                    foreach (var setting in settings)
                    {
                        cachedShowSettingsToUserData.Add(setting.id, setting);
                    }
                }

                return cachedShowSettingsToUserData;
            }
        }
    }
}
