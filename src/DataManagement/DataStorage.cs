/*
 * Component that wraps a serialized DataStorageAsset and gives typed access to its nodes, plus a
 * way to unload the asset.
 */
using System;
using Lanvivia.Collections.Generic;
using UnityEngine;

namespace Lanvivia.DataManagement
{
    public class DataStorage : UnityBehaviour
    {
        [SerializeField]
        [HideInInspector]
        protected DataStorageAsset asset;

        /// <summary>
        /// Subclasses override this to name the asset type they pair with.
        /// </summary>
        public virtual Type AssetType
        {
            get
            {
                return typeof(DataStorageAsset);
            }
        }

        public void Unload()
        {
            asset.Unload();
        }

        /// <summary>
        /// Rebuilds the list on every call from the asset's flattened nodes. The is-test also keeps
        /// subclasses of TDataStorage, and an empty list comes back when nothing matches.
        /// </summary>
        public List<TDataStorage> GetDataStorage<TDataStorage>() where TDataStorage : DataStorageNode
        {
            var unfilteredNodes = asset.DataStorage;

            var filteredNodes = new List<TDataStorage>();
            foreach (var dataStorageNode in unfilteredNodes)
            {
                if (dataStorageNode is TDataStorage)
                {
                    filteredNodes.Add((TDataStorage)dataStorageNode);
                }
            }

            return filteredNodes;
        }

        public TDataStorage GetSingleDataStorage<TDataStorage>() where TDataStorage : DataStorageNode
        {
            var nodeList = GetDataStorage<TDataStorage>();
            // Zero matches also end up here, because GetDataStorage returns an empty list rather
            // than throwing.
            if (nodeList.Count != 1)
            {
                throw new InvalidOperationException("There must be exactly 1: " + typeof(TDataStorage).Name
                    + " data entry (currently " + nodeList.Count + ")");
            }

            return nodeList[0];
        }
    }
}
