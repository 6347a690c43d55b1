using Lanvivia.AssetManagement;
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <summary> Send after Screen transition is complete.\n
    /// Should ensure any memory clean-up has happened at this point. </summary> 
    public class NotificationSceneTransitionComplete : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationSceneTransitionComplete(string previousSceneName, string loadedSceneName)
        {
            // Both scene names are stored as given and are not checked.
            PreviousScene = previousSceneName;
            LoadedScene = loadedSceneName;
        }

        #endregion Constructors

        #region Fields (2)

        public readonly string PreviousScene;
        public readonly string LoadedScene;

        #endregion Fields
    }

    /// <summary> Send before PreLoad of assets.\n
    /// This is the chance to add all the assets required </summary>
    public class NotificationBeforeLoadSceneAssets : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationBeforeLoadSceneAssets()
        {
        }

        #endregion Constructors
    }

    /// <summary> Send to tell AssetManager to do pre-loading. </summary>
    public class NotificationLoadSceneAssets : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationLoadSceneAssets(AssetManager.IHandle handle)
        {
            // Stored as given. Nothing here checks the handle for null.
            ParentHandle = handle;
        }

        #endregion Constructors

        #region Fields (1)

        public readonly AssetManager.IHandle ParentHandle;

        #endregion Fields
    }

    /// <summary> Send after pre-loading complete.</summary>
    public class NotificationLoadSceneAssetsComplete : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationLoadSceneAssetsComplete()
        {
        }

        #endregion Constructors
    }

    /// <summary> Send after a Scene has been loaded the AssetManager. </summary>
    public class NotificationAssetSceneLoaded : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationAssetSceneLoaded(SceneManager.IScene scene)
        {
            loadedScene = scene;
        }

        #endregion Constructors

        #region Fields (1)

        public readonly SceneManager.IScene loadedScene;

        #endregion Fields
    }

    /// <summary> Send after a Scene has been unloaded by the AssetManager. </summary>
    public class NotificationAssetSceneUnloaded : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationAssetSceneUnloaded(SceneManager.IScene scene)
        {
            UnloadedScene = scene;
        }

        #endregion Constructors

        #region Fields (1)

        public readonly SceneManager.IScene UnloadedScene;

        #endregion Fields
    }

    /// <summary>
    /// Carries no data; the type alone signals the failure.
    /// </summary>
    public class NotificationDownloadOfAssetBundlesFailed : BaseNotification
    {
    }
}
