using System;
using Lanvivia.AssetManagement;
using Lanvivia.Collections.Generic;
using Lanvivia.Hierarchy;

namespace Lanvivia
{
    /// <summary>
    /// A shared manager owned by the ManagerRoot. Each acquisition pass drives it through its
    /// Activation: OnInitialise once when it is new, OnRegister on every pass that acquires it,
    /// OnActivate, then OnDeactivate when the next pass begins and OnShutdown when a pass no longer
    /// acquires it. It also owns the managed objects registered with it.
    /// </summary>
    public abstract class BaseManager : UnityBehaviour
    {
        /// <summary>
        /// The steps of one acquisition pass for one manager, in the order ManagerRoot calls them.
        /// </summary>
        public class Activation
        {
            private readonly BaseManager manager;
            private bool shutdown;

            public Activation(BaseManager manager)
            {
                this.manager = manager;
            }

            public void DeactivateInitialiser()
            {
                manager.OnDeactivate();
                manager.ReleaseUnpersistedObjects();
            }

            public void InitialiseInitialiser(Initialiser initialiser, bool isNewManager)
            {
                manager.Initialiser = initialiser;

                if (isNewManager)
                {
                    manager.OnInitialise();
                }
            }

            public void RegisterInitialiser()
            {
                manager.OnRegister();
            }

            public void ActivateInitialiser(bool firstActivation)
            {
                manager.OnActivate(firstActivation);
            }

            public void ShutdownInitialiser()
            {
                manager.OnShutdown();
                shutdown = true;
            }

            /// <summary>
            /// Ends the pass; a manager shut down in it runs none of its pending updates or
            /// deferred work before it is destroyed.
            /// </summary>
            public void Complete()
            {
                if (shutdown)
                {
                    manager.Reset();
                }
            }
        }

        private readonly List<object> managedObjects = new List<object>();
        private readonly HashSet<object> persistedObjects = new HashSet<object>();
        private readonly Dictionary<object, Action> shutdownsByObject = new Dictionary<object, Action>();

        /// <summary>
        /// The starter that acquired this manager in the latest pass.
        /// </summary>
        public Initialiser Initialiser { get; private set; }

        public int ManagedCount
        {
            get { return managedObjects.Count; }
        }

        protected virtual void OnInitialise()
        {
        }

        protected virtual void OnRegister()
        {
        }

        protected virtual void OnActivate(bool firstActivation)
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        /// <summary>
        /// Releases every managed object, persisted or not.
        /// </summary>
        protected virtual void OnShutdown()
        {
            foreach (object managedObject in managedObjects.ToArray())
            {
                Release(managedObject);
            }
        }

        public virtual void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
        }

        public virtual void OnAssetSceneLoaded(SceneManager.IScene scene, AssetManager.IHandle parentHandle)
        {
        }

        public virtual void OnAssetLoadingComplete(SceneManager.IScene scene)
        {
        }

        #region Managed objects

        public TObject CreateManagedObject<TManager, TObject>() where TManager : Manager where TObject : IManaged<TManager>, new()
        {
            var managedObject = new TObject();
            RegisterManagedObject<TManager, TObject>(managedObject);

            return managedObject;
        }

        public void RegisterManagedObject<TManager, TObject>(TObject managedObject) where TManager : Manager where TObject : IManaged<TManager>
        {
            managedObject.OnInitialise((TManager)(object)this);

            managedObjects.Add(managedObject);
            shutdownsByObject.Add(managedObject, managedObject.OnShutdown);
        }

        public void RegisterManagedBehaviour<TManager>(ManagedBehaviour<TManager> behaviour) where TManager : Manager
        {
            RegisterManagedObject<TManager, ManagedBehaviour<TManager>>(behaviour);
        }

        /// <summary>
        /// A persisted object stays registered when the manager deactivates.
        /// </summary>
        public void PersistManagedObject<TManager>(IManaged<TManager> managedObject) where TManager : Manager
        {
            persistedObjects.Add(managedObject);
        }

        /// <summary>
        /// Runs the object's OnShutdown; an object not registered with this manager is ignored.
        /// </summary>
        public void ReleaseManagedObject<TManager>(IManaged<TManager> managedObject) where TManager : Manager
        {
            Release(managedObject);
        }

        public IEnumerable<TObject> GetManagedObjects<TObject>()
        {
            return new EnumerableWrapper<TObject>(System.Linq.Enumerable.OfType<TObject>(managedObjects));
        }

        private void Release(object managedObject)
        {
            Action shutdown;
            if (shutdownsByObject.TryGetValue(managedObject, out shutdown))
            {
                managedObjects.Remove(managedObject);
                persistedObjects.Remove(managedObject);
                shutdownsByObject.Remove(managedObject);

                shutdown();
            }
        }

        private void ReleaseUnpersistedObjects()
        {
            foreach (object managedObject in managedObjects.ToArray())
            {
                if (!persistedObjects.Contains(managedObject))
                {
                    Release(managedObject);
                }
            }
        }

        #endregion Managed objects
    }
}
