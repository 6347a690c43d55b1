using System;
using Lanvivia.Collections.Generic;
using Lanvivia.Hierarchy;
using Lanvivia.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lanvivia
{
    /// <summary>
    /// Loads and unloads scenes through the engine and tells the loads it drives itself from the
    /// ones it does not. Once a starter's pass has activated it, it runs the starter's asset
    /// loading on the next update: PrepareLoadAssetsAction, then LoadAssetsAction when the
    /// preparation succeeds.
    /// </summary>
    public class SceneManager : Manager
    {
        /// <summary>
        /// A loaded scene as the managers see it.
        /// </summary>
        public interface IScene
        {
            string Name { get; }

            GameObject[] RootGameObjectList { get; }

            void TransferRootGameObjects(params GameObject[] rootGameObjectList);

            GameObject CreateGameObject();

            GameObject CreateGameObject(string name);

            void Unload(bool destroyGameObjects = false);

            void Persist();

            void SetActive(bool active);
        }

        /// <summary>
        /// A scene this manager loaded or created.
        /// </summary>
        private class ManagedScene : IScene
        {
            private readonly Scene unityScene;

            public ManagedScene(Scene unityScene)
            {
                this.unityScene = unityScene;
            }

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
                foreach (GameObject gameObject in rootGameObjectList)
                    UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(gameObject, unityScene);
            }

            public GameObject CreateGameObject()
            {
                return CreateGameObject("Game Object");
            }

            public GameObject CreateGameObject(string name)
            {
                GameObject gameObject = new GameObject(name);
                TransferRootGameObjects(gameObject);
                return gameObject;
            }

            /// <summary>
            /// The unload destroys the scene's objects on a later frame; destroyGameObjects
            /// destroys them at the end of this one.
            /// </summary>
            public void Unload(bool destroyGameObjects = false)
            {
                if (destroyGameObjects)
                {
                    foreach (GameObject gameObject in RootGameObjectList)
                        HierarchyHelper.Destroy(gameObject);
                }

                UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(unityScene);
            }

            /// <summary>
            /// Keeps the scene's objects through later single scene loads.
            /// </summary>
            public void Persist()
            {
                foreach (GameObject gameObject in RootGameObjectList)
                    UnityEngine.Object.DontDestroyOnLoad(gameObject);
            }

            public void SetActive(bool active)
            {
                foreach (GameObject gameObject in RootGameObjectList)
                    gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// One entry a load in progress, so loads of the same scene at once each stay managed.
        /// </summary>
        private readonly List<string> managedSceneLoads = new List<string>();

        public Action<Action<bool>> PrepareLoadAssetsAction { get; set; }

        public Action<Action> LoadAssetsAction { get; set; }

        /// <summary>
        /// The scene that new objects go into.
        /// </summary>
        public static Scene GetActiveScene()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        }

        public bool IsManagedSceneLoad(string sceneName)
        {
            return managedSceneLoads.Contains(sceneName);
        }

        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);

            GetAsynchronousExecutors().DeferExecution(LoadAssets);
        }

        private void LoadAssets()
        {
            if (PrepareLoadAssetsAction == null)
                return;

            PrepareLoadAssetsAction.Invoke(prepared =>
            {
                if (prepared)
                    LoadAssetsAction.Invoke(() => Trigger(new NotificationLoadSceneAssetsComplete()));
            });
        }

        /// <summary>
        /// Loads the scene through the engine; once it has loaded, the managers hear of it and the
        /// operation completes.
        /// </summary>
        public void LoadScene(string sceneName, LoadSceneMode mode, IAsynchronousOperation<IScene> operation)
        {
            managedSceneLoads.Add(sceneName);

            AsyncOperation load = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, mode);
            load.completed += _ =>
            {
                managedSceneLoads.Remove(sceneName);
                var scene = new ManagedScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName));
                Trigger(new SceneLoadedNotification(scene));
                operation.OnComplete(scene);
            };
        }

        public void SetActiveScene(IScene scene)
        {
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene.Name));
        }

        /// <summary>
        /// Creates an empty scene, moves the given root objects into it and sets them active or not.
        /// </summary>
        public IScene CreateScene(string sceneName, bool active, params GameObject[] rootGameObjectList)
        {
            var scene = new ManagedScene(UnityEngine.SceneManagement.SceneManager.CreateScene(sceneName));
            scene.TransferRootGameObjects(rootGameObjectList);
            scene.SetActive(active);

            return scene;
        }
    }
}
