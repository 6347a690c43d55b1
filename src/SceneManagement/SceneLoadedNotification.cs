using Lanvivia.NotificationManagement;

namespace Lanvivia.SceneManagement
{
    /// <summary>
    /// Raised when a scene has loaded, with the scene as the managers see it.
    /// </summary>
    public class SceneLoadedNotification : BaseNotification
    {
        public SceneLoadedNotification(SceneManager.IScene scene)
        {
            this.scene = scene;
        }

        public SceneManager.IScene scene { get; private set; }
    }
}
