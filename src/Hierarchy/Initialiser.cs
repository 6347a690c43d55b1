/*
 * Base behaviour for a scene's entry point: on Start it runs one manager acquisition pass on the
 * shared ManagerRoot and then activates itself. The pass opens acquisition, calls OnDeactivate on
 * the Initialiser found in another loaded scene (if any), lets OnInitialise acquire the managers
 * this initialiser needs, and closes acquisition so ManagerRoot can keep reused managers and drop
 * the rest. Manager lookups are forwarded to ManagerRoot, and destruction runs OnShutdown before
 * the base teardown.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Lanvivia.Collections.Generic;
using Lanvivia.Execution;
using Lanvivia.NotificationManagement;

namespace Lanvivia.Hierarchy
{
    public abstract class Initialiser : UnityBehaviour, INotificationListener, IInitialiser
    {
        /// <summary>
        /// Found once in Awake; every manager call below goes through it, so Start and the
        /// accessors need Awake to have run first.
        /// </summary>
        private ManagerRoot managerRoot;

        // Manager References
        public DebugLoggingConfigurationManager DebugLoggingConfigurationManager { get; private set; }
        public ExecutionManager ExecutionManager { get; private set; }
        public NotificationManager NotificationManager { get; private set; }
        

        /// <summary>
        /// Live view of the managers mapped so far; during a pass it holds only those acquired up
        /// to that point.
        /// </summary>
        protected IEnumerable<BaseManager> AcquiredManagers
        {
            get {
                return managerRoot.MappedManagers;
            }
        }

        public bool InInitialise
        {
            get { return managerRoot.InInitialise; }
        }

        protected Initialiser()
        {
        }

        public override void Awake()
        {
            this.managerRoot = HierarchyHelper.GetChildOfLanviviaRoot<ManagerRoot>();

            base.Awake();
        }

        /// <summary>
        /// Returns the Initialiser on the first root object of any other loaded scene, in scene
        /// index order, or null when there is none; objects below the root are not searched.
        /// </summary>
        private Initialiser FindTransferInitialiser()
        {
            int sceneCount = UnityEngine.SceneManagement.SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; ++i) {
                Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
                if (scene != gameObject.scene) {
                    GameObject[] rootObjects = scene.GetRootGameObjects();
                    foreach (GameObject rootObject in rootObjects) {
                        Initialiser transferInitialiser = rootObject.GetComponent<Initialiser>();
                        if (transferInitialiser != null)
                            return transferInitialiser;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs while acquisition is open; overrides acquire their own managers here after calling
        /// this base version.
        /// </summary>
        protected virtual void OnInitialise()
        {
            DebugLoggingConfigurationManager = AcquireManager<DebugLoggingConfigurationManager>();
            ExecutionManager = AcquireManager<ExecutionManager>();
            NotificationManager = AcquireManager<NotificationManager>();
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        /// <summary>
        /// NotificationManager is still null if the object is destroyed before Start ran
        /// OnInitialise, hence the check.
        /// </summary>
        protected virtual void OnShutdown()
        {
            if (NotificationManager != null)
                NotificationManager.StopListener(this);
        }

        public override void OnDestroy()
        {
            OnShutdown();

            base.OnDestroy();
        }

        protected virtual void Start()
        {
            SetupManagers();

            OnActivate();
        }

        /// <summary>
        /// The previous initialiser is deactivated only after the manager map has been handed over,
        /// and OnInitialise must sit between Begin and End because AcquireManager throws outside
        /// that window.
        /// </summary>
        private void SetupManagers()
        {
            managerRoot.BeginManagerAcquisition();

            Initialiser transferInitialiser = FindTransferInitialiser();

            if (transferInitialiser != null)
                transferInitialiser.OnDeactivate();

            OnInitialise();

            managerRoot.EndManagerAcquisition();
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type not acquired in the current pass; TryGetManager
        /// returns false instead.
        /// </summary>
        public TManager GetManager<TManager>() where TManager : BaseManager, new()
        {
            return managerRoot.GetManager<TManager>();
        }


        public bool TryGetManager<TManager>(out TManager manager) where TManager : BaseManager, new()
        {
            return managerRoot.TryGetManager<TManager>(out manager);
        }

        public TManager AcquireManager<TManager>() where TManager : BaseManager, new()
        {
            return managerRoot.AcquireManager<TManager>(this);
        }

        public IEnumerable<TInterface> GetManagerImplementerList<TInterface>() where TInterface : class
        {
            return managerRoot.GetManagerImplementerList<TInterface>();
        }
    }
}
