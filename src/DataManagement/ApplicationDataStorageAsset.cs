/*
 * Tells the data storage system that application data sheet nodes derive from
 * ApplicationDataStorageNode, and gives two name prefixes for those sheets.
 */
using System;

namespace Lanvivia.DataManagement
{
    /// <summary>
    /// Application data sheet asset; its nodes derive from ApplicationDataStorageNode.
    /// </summary>
    public class ApplicationDataStorageAsset : DataStorageAsset
    {
        public override Type BaseNodeType
        {
            get
            {
                return typeof(ApplicationDataStorageNode);
            }
        }

        public override string[] NamePrefixList
        {
            get
            {
                // Each read builds a new array, so a caller that changes it affects no other
                // reader.
                return new string[]{ "DataStorage", "ApplicationDataStorage" };
            }
        }
    }
}
