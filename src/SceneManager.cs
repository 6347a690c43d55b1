using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lanvivia
{
    /// <summary>
    /// Loads and unloads scenes through the engine and tells the loads it drives itself from the
    /// ones it does not.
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
        /// The scene that new objects go into.
        /// </summary>
        public static Scene GetActiveScene()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        }

        public bool IsManagedSceneLoad(string sceneName)
        {
            return false;
        }
    }
}
