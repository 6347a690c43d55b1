/*
 * Extends the base initialiser with scene and asset handling: OnInitialise also acquires
 * SceneManager, AssetManager and DebugManager, hands SceneManager this object's PrepareLoadAssets
 * and LoadAssets callbacks, and registers for Update. LoadAssets either loads the configured asset
 * scene through AssetManager or, with no name, opens an empty load group, and both routes notify
 * the acquired managers and send notifications as loading progresses. OnActivate disables an
 * optional camera and sets up each BaseNotificationBehaviour in the initialiser's own scene, which
 * the nested InitialiserScene exposes as a SceneManager.IScene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Profiling;
using UnityEngine.Serialization;

using Lanvivia.AssetManagement;
using Lanvivia.Collections.Generic;
using Lanvivia.Execution;
using Lanvivia.Helper;
using Lanvivia.NotificationManagement;
using Lanvivia.UnityWrapper;

namespace Lanvivia.Hierarchy
{
    public abstract class SceneInitialiser : Initialiser
    {
        /// <summary>
        /// Adapts the Unity scene holding the initialiser, captured when it is constructed in
        /// Awake, to SceneManager.IScene; unloading, persisting and activation are not supported
        /// and throw.
        /// </summary>
        private class InitialiserScene : SceneManager.IScene
        {
            private Scene unityScene;

            public InitialiserScene(Initialiser initialiser)
            {
                unityScene = initialiser.gameObject.scene;
            }

            #region IScene Methods

            public string Name
            {
                get { return unityScene.name; }
            }

            public GameObject[] RootGameObjectList
            {
                get { return unityScene.GetRootGameObjects(); }
            }

            public void TransferRootGameObjects(params GameObject[] rootGameObjectList)
            {
                // Unity's SceneManager is fully qualified because SceneManager here names the
                // framework's manager type; Unity only moves root game objects between scenes.
                foreach (GameObject gameObject in rootGameObjectList)
                    UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(gameObject, unityScene);
            }

            public GameObject CreateGameObject()
            {
                return CreateGameObject("Game Object");
            }

            public GameObject CreateGameObject(string name)
            {
                // New objects start in Unity's active scene, so the object is created without a
                // parent and then moved into this scene.
                GameObject gameObject = HierarchyHelper.CreateGameObject(name, (Transform)null);
                TransferRootGameObjects(gameObject);
                return gameObject;
            }

            public void Unload(bool destroyGameObjects = false)
            {
                throw new InvalidOperationException("Cannot manually unload an initialiser scene");
            }

            public void Persist()
            {
                throw new NotImplementedException("Persist not implemented on initialiser scene");
            }

            public void SetActive(bool active)
            {
                throw new NotImplementedException("Enable not implemented on initialiser scene");
            }

            #endregion
        }

        [SerializeField, FormerlySerializedAs("assetScene")]
        protected string assetSceneName;

        [SerializeField]
        private bool makeAssetSceneActive = true;

        /// <summary>
        /// Stays null until an asset scene finishes loading, and for good when no asset scene name
        /// is set.
        /// </summary>
        SceneManager.IScene assetSceneObject;

        [SerializeField]
        Camera cameraToDisableImmediately;

        private InitialiserScene initialiserScene;

        public SceneManager.IScene Scene
        {
            get { return initialiserScene; }
        }

        public SceneManager.IScene AssetScene
        {
            get { return assetSceneObject; }
        }

        public SceneManager SceneManager { get; private set; }
        public AssetManager AssetManager { get; private set; }
        public DebugManager DebugManager { get; private set; }

        protected SceneInitialiser()
        {

        }

        public override void Awake()
        {
            base.Awake();

            initialiserScene = new InitialiserScene(this);
        }

        protected virtual void InitialiseBehaviours()
        {
            // Includes inactive children, so behaviours on disabled objects are set up too; this
            // runs from OnActivate, after every manager has been acquired.
            GameObject[] rootObjectList = Scene.RootGameObjectList;
            foreach (GameObject rootGameObject in rootObjectList) {
                BaseNotificationBehaviour[] baseBehaviourList = rootGameObject.GetComponentsInChildren<BaseNotificationBehaviour>(true);
                foreach (BaseNotificationBehaviour baseBehaviour in baseBehaviourList)
                    baseBehaviour.Setup(this);
            }
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            SceneManager = AcquireManager<SceneManager>();
            AssetManager = AcquireManager<AssetManager>();
            DebugManager = AcquireManager<DebugManager>();

            SceneManager.PrepareLoadAssetsAction = PrepareLoadAssets;
            SceneManager.LoadAssetsAction = LoadAssets;

            RegisterForUpdate(UpdateType.Update);
        }

        /// <summary>
        /// Always reports Updating for the Update registration made in OnInitialise.
        /// </summary>
        public override UpdateState OnUpdate()
        {
            return UpdateState.Updating;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // We do this here because if we disable the camera in initialise and then a coroutine
            // is shutdown for any reason and then another Initialiser is activated, it will disable
            // the camera that should not be disabled
            if (cameraToDisableImmediately != null)
                cameraToDisableImmediately.enabled = false;

            InitialiseBehaviours();
        }

        /// <summary>
        /// When a later initialiser takes over, the asset scene this one loaded, if any, is
        /// announced again before the base hook runs.
        /// </summary>
        protected override void OnDeactivate()
        {
            if (assetSceneObject != null)
                NotificationManager.Trigger(new NotificationAssetSceneLoaded(assetSceneObject));

            base.OnDeactivate();
        }

        /// <summary>
        /// The default reports success at once; an override must call completionAction itself, with
        /// true or false.
        /// </summary>
        protected virtual void PrepareLoadAssets(Action<bool> completionAction)
        {
            completionAction.Invoke(true);
        }

        private void LoadAssets(Action completionAction)
        {
            // The lambda below captures this variable, not its value: it reads it when the
            // scene-loaded callback runs, and it holds the returned handle only after
            // LoadAssetScene has returned.
            AssetManager.IHandle assetLoadingHandle = null;

            // With no asset scene name, an empty load group is used and assetSceneObject stays
            // null, so managers get OnAssetLoadingComplete with a null scene. Scene completion is
            // deferred to the next Update after the group finishes.
            if (string.IsNullOrEmpty(assetSceneName)) {
                DefaultAsynchronousOperation completionDispatcher = new DefaultAsynchronousOperation();
                Action groupCompletionAction = () => {
                    completionAction.Invoke();
                    OnAssetLoadingComplete(assetSceneObject);
                    GetAsynchronousExecutors().DeferExecution(OnSceneInitialisationComplete, UpdateType.Update);
                };

                assetLoadingHandle = AssetManager.CreateAssetLoadGroup(completionDispatcher, null, groupCompletionAction);
            } else {
                DefaultAsynchronousOperation<SceneManager.IScene> loadOperation = new DefaultAsynchronousOperation<SceneManager.IScene>();
                // Scene-loaded path: store the scene, let managers react, announce it, then defer
                // OnSceneInitialisationComplete to the next Update; the load-group callback below
                // separately reports loading as complete.
                loadOperation.completionAction += (SceneManager.IScene loadedScene) => {
                    assetSceneObject = loadedScene;

                    OnAssetSceneLoaded(assetSceneObject, assetLoadingHandle);

                    NotificationManager.Trigger(new NotificationAssetSceneLoaded(assetSceneObject));

                    GetAsynchronousExecutors().DeferExecution(OnSceneInitialisationComplete, UpdateType.Update);
                };

                assetLoadingHandle = AssetManager.LoadAssetScene(assetSceneName, loadOperation, null, () => {
                    completionAction.Invoke();
                    OnAssetLoadingComplete(assetSceneObject);
                });
            }

            // On both paths the managers receive the load handle first, then the notification is
            // sent.
            OnLoadSceneAssets(assetLoadingHandle);

            NotificationManager.Trigger(new NotificationLoadSceneAssets(assetLoadingHandle));
        }

        protected virtual void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
            foreach (BaseManager manager in AcquiredManagers)
                manager.OnLoadSceneAssets(parentHandle);
        }

        protected virtual void OnAssetSceneLoaded(SceneManager.IScene scene, AssetManager.IHandle parentHandle)
        {
            // The asset scene is made active before any manager hears about it.
            if (makeAssetSceneActive)
                SceneManager.SetActiveScene(scene);

            foreach (BaseManager manager in AcquiredManagers)
                manager.OnAssetSceneLoaded(scene, parentHandle);
        }

        protected virtual void OnAssetLoadingComplete(SceneManager.IScene scene)
        {
            foreach (BaseManager manager in AcquiredManagers)
                manager.OnAssetLoadingComplete(scene);
        }

        /// <summary>
        /// Empty hook for subclasses, run one Update after the asset scene loads or, with no scene
        /// name, after the load group finishes.
        /// </summary>
        protected virtual void OnSceneInitialisationComplete()
        {

        }
    }
}
