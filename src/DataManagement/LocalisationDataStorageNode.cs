/*
 * One localisation key with its translations, one per language, exposed as a language-to-text map.
 */
using System;
using Lanvivia.Collections.Generic;

namespace Lanvivia.DataManagement
{
    public abstract class LocalisationDataStorageNode : DataStorageNode
    {
        /// <summary>
        /// This value is the key in LocalisationDataStorage.Map and is also the node's display
        /// name.
        /// </summary>
        [Prefix("loc_{Sheet}_")]
        [Column("Key")]
        public string key;

        public Localisation[] localisationList;

        private Dictionary<string, string> cachedMap;

        [Serializable]
        [ColumnRange("en-GB")]
        public class Localisation
        {
            [ColumnName]
            public string language;

            [ColumnValue]
            [PreserveCase]
            public string translation;
        }

        protected LocalisationDataStorageNode()
        {
        }

        /// <summary>
        /// Built on first read and kept, so later changes to localisationList are not reflected.
        /// </summary>
        public virtual Dictionary<string, string> Map
        {
            get
            {
                if (cachedMap == null)
                {
                    cachedMap = new Dictionary<string, string>();
                    foreach (var localisation in localisationList)
                    {
                        cachedMap.Add(localisation.language, localisation.translation);
                    }
                }

                return cachedMap;
            }
        }

        public override string StorageIdentifier
        {
            get
            {
                // Uses the runtime type name, so each concrete subclass has its own identifier.
                return GetType().Name;
            }
        }

        public override string GetDisplayName(int index, DataStorageNode[] nodeList)
        {
            return key;
        }
    }
}
