/*
 * Base for a manager that loads data storages as cloned assets and answers lookups and
 * translations from them. OnRegister acquires the asset manager that every Load method uses, so
 * loads must come after registration. Each Load method clones the named asset asynchronously. Its
 * completion callback records the storage, by file name for meta and application data or in one of
 * two localisation slots, and moves it under this manager. Typed lookups search the recorded
 * storages, and OnShutdown unloads and destroys them.
 */
using System;
using Lanvivia.AssetManagement;
using Lanvivia.Collections.Generic;
using Lanvivia.Hierarchy;

namespace Lanvivia.DataManagement
{
    public abstract class BaseDataManager : Manager
    {
        /// <summary>
        /// Application data storages keyed by the file name they were loaded from. Entries are
        /// added only by the clone callback, so a storage appears here only after its asynchronous
        /// clone completes.
        /// </summary>
        private readonly Dictionary<string, ApplicationDataStorage> applicationDataByFileName =
            new Dictionary<string, ApplicationDataStorage>();

        private readonly Dictionary<string, MetaDataStorage> metaDataByFileName = new Dictionary<string, MetaDataStorage>();

        /// <summary>
        /// Set by LoadLocalisationStorage. Once set, Translate uses it instead of the local
        /// storage.
        /// </summary>
        private LocalisationDataStorage localisationDataStorage;

        /// <summary>
        /// Set by LoadLocalLocalisationStorage. Translate uses it only while
        /// localisationDataStorage is still null.
        /// </summary>
        private LocalisationDataStorage localLocalisationDataStorage;

        protected BaseDataManager()
        {
        }

        protected AssetManager assetManager { get; set; }

        public DebugManager DebugManager { get; private set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            // Acquired here rather than in the constructor. Every Load method below reaches the
            // asset manager through CloneAsset, so none of them may run before OnRegister.
            assetManager = Initialiser.AcquireManager<AssetManager>();
            DebugManager = Initialiser.AcquireManager<DebugManager>();
        }

        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
        }

        public abstract void LoadRemoteData(Action onCompleteCallback);

        public string Translate(string key)
        {
            return localisationDataStorage != null ? localisationDataStorage.Translate(key) : localLocalisationDataStorage.Translate(key);
        }

        protected AssetManager.IHandle LoadLocalLocalisationStorage(AssetManager.IHandle parentHandle, string fileName)
        {
            // Runs when the clone completes, not when this method returns. Until then the caller
            // holds only the returned handle.
            Action<LocalisationDataStorage> callback = delegate(LocalisationDataStorage dataStorage)
            {
                localLocalisationDataStorage = dataStorage;
                dataStorage.transform.parent = transform;
            };

            return CloneAsset(fileName, callback, parentHandle);
        }

        protected AssetManager.IHandle LoadLocalisationStorage(AssetManager.IHandle parentHandle, string fileName)
        {
            Action<LocalisationDataStorage> callback = delegate(LocalisationDataStorage dataStorage)
            {
                localisationDataStorage = dataStorage;
                dataStorage.transform.parent = transform;
            };

            return CloneAsset(fileName, callback, parentHandle);
        }

        protected AssetManager.IHandle LoadMetaDataStorage(AssetManager.IHandle parentHandle, string fileName)
        {
            Action<MetaDataStorage> callback = delegate(MetaDataStorage dataStorage)
            {
                // The file name captured from the call becomes the key that GetMetaDataStorage
                // iterates and OnShutdown unloads.
                metaDataByFileName.Add(fileName, dataStorage);

                dataStorage.transform.parent = transform;
            };

            return CloneAsset(fileName, callback, parentHandle);
        }

        /// <summary>
        /// All four loaders go through this method. It attaches the typed callback to a new
        /// asynchronous operation and asks the asset manager to clone the asset named fileName
        /// under parentHandle, returning the asset manager's handle.
        /// </summary>
        private AssetManager.IHandle CloneAsset<T>(string fileName, Action<T> cloneCallback, AssetManager.IHandle parentHandle) where T : UnityEngine.Object
        {
            var loadDataStorageOperation = new DefaultAsynchronousOperation<T>();
            loadDataStorageOperation.completionAction += cloneCallback;
            return assetManager.CloneAsset<T>(fileName, loadDataStorageOperation, parentHandle, null, false);
        }

        protected AssetManager.IHandle LoadApplicationDataStorage(AssetManager.IHandle parentHandle, string fileName)
        {
            Action<ApplicationDataStorage> callback = delegate(ApplicationDataStorage dataStorage)
            {
                applicationDataByFileName.Add(fileName, dataStorage);
                dataStorage.transform.parent = transform;
            };

            return CloneAsset(fileName, callback, parentHandle);
        }

        /// <summary>
        /// Returns the TDataStorage nodes of the first meta data storage, in dictionary enumeration
        /// order, that holds any. Nodes of the same type in other storages are not merged in.
        /// Throws ArgumentException when no loaded storage holds one, which includes every call
        /// made before a load has completed.
        /// </summary>
        protected List<TDataStorage> GetMetaDataStorage<TDataStorage>() where TDataStorage : MetaDataStorageNode
        {
            foreach (var fileName in metaDataByFileName.Keys)
            {
                var dataStorage = metaDataByFileName[fileName].GetDataStorage<TDataStorage>();
                if (dataStorage.Count > 0)
                {
                    return dataStorage;
                }
            }

            throw new ArgumentException("The data type you are looking for was not found in any of the meta data sheets: " + typeof(TDataStorage).Name);
        }

        /// <summary>
        /// Same first-match search as GetMetaDataStorage, run over the application data storages.
        /// </summary>
        protected List<TDataStorage> GetApplicationDataStorage<TDataStorage>() where TDataStorage : ApplicationDataStorageNode
        {
            foreach (var fileName in applicationDataByFileName.Keys)
            {
                var dataStorage = applicationDataByFileName[fileName].GetDataStorage<TDataStorage>();
                if (dataStorage.Count > 0)
                {
                    return dataStorage;
                }
            }

            throw new ArgumentException("The data type you are looking for was not found in any of the application data sheets: " + typeof(TDataStorage).Name);
        }

        /// <summary>
        /// A count of zero never reaches the check, because GetApplicationDataStorage has already
        /// thrown ArgumentException. The InvalidOperationException therefore fires only for two or
        /// more entries; a storage with 3 such nodes reports "currently 3".
        /// </summary>
        public TDataStorage GetSingleApplicationDataStorage<TDataStorage>() where TDataStorage : ApplicationDataStorageNode
        {
            var nodeList = GetApplicationDataStorage<TDataStorage>();
            if (nodeList.Count != 1)
            {
                throw new InvalidOperationException("There must be exactly 1: " + typeof(TDataStorage).Name + " data entry (currently " + nodeList.Count + ")");
            }

            return nodeList[0];
        }

        /// <summary>
        /// Meta and application storages have their assets unloaded before their objects are
        /// destroyed. The two localisation storages are only destroyed, and only if their load
        /// completed.
        /// </summary>
        protected override void OnShutdown()
        {
            foreach (var fileName in metaDataByFileName.Keys)
            {
                metaDataByFileName[fileName].Unload();
                HierarchyHelper.Destroy(metaDataByFileName[fileName].gameObject);
            }

            foreach (var fileName in applicationDataByFileName.Keys)
            {
                applicationDataByFileName[fileName].Unload();
                HierarchyHelper.Destroy(applicationDataByFileName[fileName].gameObject);
            }

            if (localisationDataStorage != null)
            {
                HierarchyHelper.Destroy(localisationDataStorage.gameObject);
            }

            if (localLocalisationDataStorage != null)
            {
                HierarchyHelper.Destroy(localLocalisationDataStorage.gameObject);
            }

            base.OnShutdown();
        }
    }
}
