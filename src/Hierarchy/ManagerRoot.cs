/*
 * Owns the managers shared across scenes, keyed by type, and hands them from one initialiser to
 * the next. A pass is BeginManagerAcquisition, then AcquireManager calls, then
 * EndManagerAcquisition: begin moves the current managers aside and deactivates them, each acquire
 * either reclaims one of those or creates a new one, and end activates the kept and new managers
 * while shutting down and destroying the rest. It also watches Unity scene loads and tears
 * everything down, itself included, after a load that brings no Initialiser.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

using Lanvivia.Collections.Generic;

namespace Lanvivia.Hierarchy
{
    public class ManagerRoot : UnityBehaviour
    {
        /// <summary>
        /// Managers kept from the previous pass; non-null only between BeginManagerAcquisition and
        /// EndManagerAcquisition, and whatever remains here at the end is shut down and destroyed.
        /// </summary>
        private Dictionary<Type, BaseManager> transferedManagerMap;
        private Dictionary<Type, BaseManager> managerMap = new Dictionary<Type, BaseManager>();
        /// <summary>
        /// One Activation per manager touched in the current pass, including the ones being
        /// dropped; cleared at the end of each pass.
        /// </summary>
        private Dictionary<BaseManager, BaseManager.Activation> activationMap = new Dictionary<BaseManager, BaseManager.Activation>();
        /// <summary>
        /// Implementer lists per interface type, filled lazily by GetManagerImplementerList and
        /// emptied when a new pass begins.
        /// </summary>
        private Dictionary<Type, System.Collections.IEnumerable> implementerManagerMap = new Dictionary<Type, System.Collections.IEnumerable>();
        /// <summary>
        /// Managers created in this pass, so activation can tell them apart from reused ones.
        /// </summary>
        private HashSet<BaseManager> newManagers = new HashSet<BaseManager>();

        public bool InInitialise { get; private set; }

        private Initialiser GetInitialiser(Scene scene)
        {
            GameObject[] sceneObjects = scene.GetRootGameObjects();
            foreach (GameObject gameObject in sceneObjects) {
                Initialiser initialiser = gameObject.GetComponent<Initialiser>();
                if (initialiser != null)
                    return initialiser;
            }
            return null;
        }

        public override void Awake()
        {
            base.Awake();
            // Unity's SceneManager is fully qualified because SceneManager in this namespace names
            // the framework's manager type; the static event is unsubscribed in OnDestroy.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public override void OnDestroy()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
            base.OnDestroy();
        }

        protected void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            SceneManager manager;
            // Only loads that the framework's SceneManager did not start itself are handled, and
            // only once that manager has been acquired.
            if (TryGetManager(out manager) && !manager.IsManagedSceneLoad(scene.name)) {
                IEnumerator coroutine = CompleteSceneLoadCoroutine(scene);

                this.StartCoroutine(coroutine);
            }
        }

        protected IEnumerator CompleteSceneLoadCoroutine(Scene scene)
        {
            // Resumes on the next frame; if the loaded scene has no root Initialiser, an empty
            // pass follows: nothing is reacquired, so every manager is shut down and destroyed,
            // and then this root's own game object is destroyed.
            yield return null;

            if (GetInitialiser(scene) == null) {
                BeginManagerAcquisition();
                EndManagerAcquisition();
                HierarchyHelper.Destroy(gameObject);
            }
        }

        public void BeginManagerAcquisition()
        {
            InInitialise = true;

            // The old map is handed over and a fresh one started, so a manager must be acquired
            // again in this pass to survive it.
            transferedManagerMap = managerMap;
            managerMap = new Dictionary<Type, BaseManager>();

            implementerManagerMap.Clear();

            foreach (BaseManager manager in transferedManagerMap.Values) {
                BaseManager.Activation activation = new BaseManager.Activation(manager);
                activationMap.Add(manager, activation);

                activation.DeactivateInitialiser();
            }
        }

        public TManager AcquireManager<TManager>(Initialiser initialiser) where TManager : BaseManager, new()
        {
            if (!InInitialise)
                throw new InvalidOperationException("AcquireManager may only be called from the OnInitialise method");

            Type type = typeof(TManager);

            BaseManager manager;
            // Acquiring the same type twice in one pass returns the first instance. Example: if
            // the last pass held NotificationManager and AssetManager and this one acquires only
            // NotificationManager, that instance is taken out of the transferred map and reused,
            // while AssetManager stays behind and is shut down at the end.
            if (!managerMap.TryGetValue(type, out manager)) {
                bool foundTransfer = transferedManagerMap != null && transferedManagerMap.TryGetValue(type, out manager);
                BaseManager.Activation activation;

                if (foundTransfer) {
                    transferedManagerMap.Remove(type);

                    activation = activationMap[manager];
                } else {
                    // A new manager lives on its own game object named after the type, parented
                    // under this root.
                    manager = HierarchyHelper.CreateGameObjectWithComponent<TManager>(type.Name, transform);
                    activation = new BaseManager.Activation(manager);
                    activationMap.Add(manager, activation);
                    newManagers.Add(manager);
                }

                // The second argument is true only for a freshly created manager; the manager
                // enters the map before RegisterInitialiser runs.
                activation.InitialiseInitialiser(initialiser, !foundTransfer);

                managerMap.Add(type, manager);

                activation.RegisterInitialiser();
            }

            return (TManager)manager;
        }

        public void EndManagerAcquisition()
        {
            // Kept and new managers are activated first; every leftover is shut down before any of
            // them is destroyed.
            foreach (BaseManager manager in managerMap.Values) {
                bool isNewManager = newManagers.Contains(manager);
                activationMap[manager].ActivateInitialiser(isNewManager);
            }

            // Shut down the unused managers from the last initialiser
            if (transferedManagerMap != null) {
                foreach (BaseManager manager in transferedManagerMap.Values) {
                    activationMap[manager].ShutdownInitialiser();
                }

                // Destroy the unused managers
                foreach (BaseManager manager in transferedManagerMap.Values) {
                    HierarchyHelper.Destroy(manager.gameObject);
                }

                transferedManagerMap = null;
            }

            // Complete runs for every activation of the pass, the shut-down ones included, before
            // the per-pass state is cleared.
            foreach (BaseManager.Activation activation in activationMap.Values) {
                activation.Complete();
            }

            newManagers.Clear();
            activationMap.Clear();

            InInitialise = false;
        }

        public TManager GetManager<TManager>() where TManager : BaseManager, new()
        {
            Type type = typeof(TManager);
            BaseManager manager = managerMap[type];
            return (TManager)manager;
        }

        public bool TryGetManager<TManager>(out TManager manager) where TManager : BaseManager, new()
        {
            Type type = typeof(TManager);
            BaseManager foundManager;
            if (managerMap.TryGetValue(type, out foundManager)) {
                manager = (TManager)foundManager;
                return true;
            } else {
                manager = null;
                return false;
            }
        }

        public IEnumerable<BaseManager> MappedManagers
        {
            get { return managerMap.Values; }
        }

        public IEnumerable<TInterface> GetManagerImplementerList<TInterface>() where TInterface : class
        {
            IEnumerable cachedList;
            List<TInterface> interfaceList;

            // The list is built on the first request for an interface and reused afterwards; a
            // manager acquired later in the same pass is not added until the next pass clears the
            // cache.
            if (implementerManagerMap.TryGetValue(typeof(TInterface), out cachedList)) {
                interfaceList = (List<TInterface>)cachedList;
            } else {
                interfaceList = new List<TInterface>();

                foreach (BaseManager manager in managerMap.Values) {
                    TInterface interfaceValue = manager as TInterface;
                    if (interfaceValue != null)
                        interfaceList.Add(interfaceValue);
                }

                implementerManagerMap.Add(typeof(TInterface), interfaceList);
            }

            return interfaceList;
        }
    }
}
