/*
 * Narrows the base asset to localisation nodes. BaseNodeType becomes LocalisationDataStorageNode,
 * and LocalisationDataStorage joins DataStorage as a name prefix.
 */
using System;

namespace Lanvivia.DataManagement
{
    public class LocalisationDataStorageAsset : DataStorageAsset
    {
        public override Type BaseNodeType
        {
            get
            {
                return typeof(LocalisationDataStorageNode);
            }
        }

        public override string[] NamePrefixList
        {
            get
            {
                return new string[]{ "DataStorage", "LocalisationDataStorage" };
            }
        }
    }
}
