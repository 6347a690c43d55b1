/*
 * Scriptable asset that holds data storage nodes grouped under type-name keys. The grouping map is
 * a dictionary, so OnBeforeSerialize flattens it into an Entry array for Unity to serialize.
 * OnAfterDeserialize rebuilds the map from that array and records every node for Unload. Readers
 * can take all nodes at once, one group by type name, or a cast list. Editor code raises
 * editorNodeChanged through OnEditorNodeChanged.
 */
using System;
using Lanvivia.Collections.Generic;
using UnityEngine;

namespace Lanvivia.DataManagement
{
    public class DataStorageAsset : UnityScriptableObject, ISerializationCallbackReceiver
    {
        public static readonly string LogCategory = typeof(DataStorageAsset).FullName;

        /// <summary>
        /// Filled only in OnAfterDeserialize, so Unload depends on the asset having been
        /// deserialized. It is set to null after unloading.
        /// </summary>
        private List<DataStorageNode> originalNodeAssetList;

        /// <summary>
        /// Serialized mirror of nodeMap, rewritten on every OnBeforeSerialize.
        /// </summary>
        [SerializeField]
        private Entry[] mapEntryList;

        [SerialiseInclude]
        protected Dictionary<string, DataStorageNode[]> nodeMap = new Dictionary<string, DataStorageNode[]>();

        [SerializeField]
        private string[] dataStorageTypeList = new string[0];

        private BitField filterBitFieldMask;

        public event Action<DataStorageNode> editorNodeChanged;

        public string[] DataStorageTypes
        {
            get
            {
                return dataStorageTypeList;
            }
        }

        public virtual Type BaseNodeType
        {
            get
            {
                return typeof(DataStorageNode);
            }
        }

        public virtual string[] NamePrefixList
        {
            get
            {
                return new string[] { "DataStorage" };
            }
        }

        /// <summary>
        /// Serializable key and node-array pair that holds nodeMap in a form Unity's serializer
        /// accepts.
        /// </summary>
        [Serializable]
        private class Entry
        {
            public string key;

            public DataStorageNode[] value;

            public Entry(string name, DataStorageNode[] nodeList)
            {
                key = name;
                value = nodeList;
            }
        }

        public virtual void OnBeforeSerialize()
        {
            var entryList = new Lanvivia.Collections.Generic.List<Entry>();
            foreach (var typeName in nodeMap.Keys)
            {
                var dataStorage = nodeMap[typeName];
                // Empty groups are dropped here, so a key with no nodes does not survive a save
                // and reload.
                if (dataStorage.Length > 0)
                {
                    entryList.Add(new Entry(typeName, dataStorage));
                }
            }

            mapEntryList = entryList.ToArray();
        }

        public virtual void OnAfterDeserialize()
        {
            nodeMap.Clear();

            originalNodeAssetList = new List<DataStorageNode>();

            foreach (var entry in mapEntryList)
            {
                var nodeList = entry.value;

                if (nodeList.Length > 0)
                {
                    nodeMap.Add(entry.key, nodeList);

                    foreach (var node in nodeList)
                    {
                        originalNodeAssetList.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Copies every group into a new list on each read. Callers can add to or remove from the
        /// result without changing the map.
        /// </summary>
        public List<DataStorageNode> DataStorage
        {
            get
            {
                var dataStorage = new List<DataStorageNode>();
                foreach (var nodes in nodeMap.Values)
                {
                    dataStorage.AddRange(nodes);
                }

                return dataStorage;
            }
        }

        /// <summary>
        /// Casts every node of every group, so it works only when all stored nodes derive from
        /// TDataStorageNode. Any other node makes the cast throw InvalidCastException.
        /// </summary>
        protected List<TDataStorageNode> GetDataStorageList<TDataStorageNode>()
            where TDataStorageNode : DataStorageNode
        {
            var mergedDataStorage = new List<TDataStorageNode>();
            foreach (var dataStorage in nodeMap.Values)
            {
                foreach (var dataStorageNode in dataStorage)
                {
                    mergedDataStorage.Add((TDataStorageNode)dataStorageNode);
                }
            }

            return mergedDataStorage;
        }

        /// <summary>
        /// Looks the group up by the exact type name, so a subclass's nodes are found only under
        /// that subclass's own name. Returns a new empty array when the key is absent.
        /// </summary>
        public DataStorageNode[] GetSpecificDataStorage<TDataStorage>() where TDataStorage : DataStorageNode
        {
            DataStorageNode[] dataStorage;
            if (nodeMap.TryGetValue(typeof(TDataStorage).Name, out dataStorage))
            {
                return dataStorage;
            }

            return new DataStorageNode[0];
        }

        /// <summary>
        /// Releases each deserialized node asset, then this asset itself, through
        /// Resources.UnloadAsset.
        /// </summary>
        public void Unload()
        {
            foreach (var node in originalNodeAssetList)
            {
                Resources.UnloadAsset(node);
            }

            Resources.UnloadAsset(this);

            originalNodeAssetList = null;
        }

        public void OnEditorNodeChanged(DataStorageNode node)
        {
            if (editorNodeChanged != null)
            {
                editorNodeChanged(node);
            }
        }
    }
}
