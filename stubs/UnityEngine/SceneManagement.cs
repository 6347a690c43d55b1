// A stand-in for the engine's scene management, not the engine: loaded scenes, the active scene,
// additive and single loads that complete on the next frame the host steps, and unloads.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly Host.SceneData data;

        internal Scene(Host.SceneData data)
        {
            this.data = data;
        }

        public int handle
        {
            get { return data == null ? 0 : data.handle; }
        }

        public string name
        {
            get { return data?.name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            // An invalid scene gives an empty array here, and a valid scene that is not loaded
            // still gives its roots; Unity throws an ArgumentException when the scene is not
            // loaded.
            return data == null ? new GameObject[0] : data.roots.ToArray();
        }

        public bool Equals(Scene other)
        {
            return handle == other.handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene scene && Equals(scene);
        }

        public override int GetHashCode()
        {
            return handle;
        }

        public static bool operator ==(Scene first, Scene second)
        {
            return first.handle == second.handle;
        }

        public static bool operator !=(Scene first, Scene second)
        {
            return first.handle != second.handle;
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, mode);
            }
        }

        internal static void RaiseSceneUnloaded(Scene scene)
        {
            if (sceneUnloaded != null)
            {
                sceneUnloaded(scene);
            }
        }

        public static int sceneCount
        {
            get { return Host.loadedScenes.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(Host.loadedScenes[index]);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Host.ActiveScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Host.activeScene = scene.data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            // Only an exact scene name matches here, while Unity also accepts a scene path; a name
            // that no loaded scene has gives a scene with no data, whose IsValid is false.
            return new Scene(Host.loadedScenes.Find(scene => scene.name == name));
        }

        public static Scene CreateScene(string sceneName)
        {
            if (GetSceneByName(sceneName).IsValid())
            {
                throw new ArgumentException("A scene named " + sceneName + " is already loaded");
            }
            return new Scene(Host.AddLoadedScene(sceneName));
        }

        public static void MoveGameObjectToScene(GameObject gameObject, Scene scene)
        {
            if (gameObject.transform.parent != null)
            {
                throw new ArgumentException("Only root objects can be moved to another scene");
            }
            Host.MoveRoot(gameObject, scene.data);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            Host.QueueOperation(() => Host.LoadScene(sceneName, mode), operation);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || sceneCount == 1)
            {
                return null;
            }
            var operation = new AsyncOperation();
            Host.QueueOperation(() => Host.UnloadScene(scene.data), operation);
            return operation;
        }
    }
}
