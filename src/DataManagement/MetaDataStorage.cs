/*
 * Data storage paired with MetaDataStorageAsset. It exposes its serialized assetHash read-only
 * through Hash, and its serialization callbacks do nothing.
 */
using System;
using UnityEngine;

namespace Lanvivia.DataManagement
{
    public class MetaDataStorage : DataStorage, ISerializationCallbackReceiver
    {
        [ReadOnlyInInspector(false)]
        [SerializeField]
        protected string assetHash;

        public override Type AssetType
        {
            get
            {
                return typeof(MetaDataStorageAsset);
            }
        }

        /// <summary>
        /// Nothing in this class sets assetHash; it arrives through serialization.
        /// </summary>
        public string Hash
        {
            get
            {
                return assetHash;
            }
        }

        public void OnAfterDeserialize()
        {
        }

        public void OnBeforeSerialize()
        {
        }
    }
}
