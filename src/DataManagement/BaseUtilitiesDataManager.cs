/*
 * Adds two lookups over application data nodes, one for quality settings and one for settings
 * shown to the user. Each lookup is keyed by the node's id, built on first read and then kept.
 */
using Lanvivia.Collections.Generic;
using Lanvivia.Data.ApplicationData;

namespace Lanvivia.DataManagement
{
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
                // Built on first successful access and then cached for good. Reading it before the
                // storage holding these nodes has loaded throws and caches nothing, and storages
                // loaded later are never picked up.
                if (cachedQualitySettingsData == null)
                {
                    var data = new Dictionary<string, DataStorageQualitySettings>();
                    var settings = GetApplicationDataStorage<DataStorageQualitySettings>();
                    foreach (var setting in settings)
                    {
                        // Every node here comes from the single storage that
                        // GetApplicationDataStorage picked. Same-typed nodes in other storages do
                        // not appear in the lookup.
                        data.Add(setting.id, setting);
                    }
                    cachedQualitySettingsData = data;
                }
                
                return cachedQualitySettingsData;
            }
        }

        public Dictionary<string, DataStorageShowSettingsToUser> ShowSettingsToUserData
        {
            get
            {
                // Same caching as QualitySettingsData. The lookup is built on the first successful
                // read and never rebuilt, and reading it throws while no loaded storage holds
                // these nodes.
                if (cachedShowSettingsToUserData == null)
                {
                    var data = new Dictionary<string, DataStorageShowSettingsToUser>();
                    var settings = GetApplicationDataStorage<DataStorageShowSettingsToUser>();
                    foreach (var setting in settings)
                    {
                        data.Add(setting.id, setting);
                    }
                    cachedShowSettingsToUserData = data;
                }

                return cachedShowSettingsToUserData;
            }
        }
    }
}
