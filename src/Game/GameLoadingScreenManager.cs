using Lanvivia.Ui;

namespace Game
{
    /// <summary>
    /// The game's loading screens: the default one is the loading screen panel, loaded through the
    /// start's UI manager.
    /// </summary>
    public class GameLoadingScreenManager : LoadingScreenManager
    {
        public const string LoadingScreenPanelName = "LoadingScreen";

        protected override string LoadingScreenSceneName
        {
            get { return LoadingScreenPanelName; }
        }

        /// <summary>
        /// Whether the default screen has been asked for, which may be done once: a manager kept
        /// from an earlier scene's start has.
        /// </summary>
        public bool Initialised
        {
            get { return defaultScreen != null; }
        }

        protected override UiManager AcquireUiManager()
        {
            return Initialiser.AcquireManager<UiManager>();
        }
    }
}
