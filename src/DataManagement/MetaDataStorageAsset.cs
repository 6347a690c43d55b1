/*
 * Narrows the base asset to meta data nodes. BaseNodeType becomes MetaDataStorageNode, and
 * MetaDataStorage joins DataStorage as a name prefix.
 */
using System;

namespace Lanvivia.DataManagement
{
    public class MetaDataStorageAsset : DataStorageAsset
    {
        public override Type BaseNodeType
        {
            get
            {
                return typeof(MetaDataStorageNode);
            }
        }

        public override string[] NamePrefixList
        {
            get
            {
                return new string[]{ "DataStorage", "MetaDataStorage" };
            }
        }
    }
}
