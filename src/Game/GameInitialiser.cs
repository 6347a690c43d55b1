using Lanvivia;
using Lanvivia.AudioManagement;
using Lanvivia.Hierarchy;
using Lanvivia.Io;
using Lanvivia.LocalNotifications;
using Lanvivia.Networking;
using Lanvivia.Networking.PeerToPeer;
using Lanvivia.Networking.PeerToPeer.Server;
using Lanvivia.NotificationManagement;
using Lanvivia.StatusManagement;
using Lanvivia.Timing;
using Lanvivia.Ui;

namespace Game
{
    /// <summary>
    /// The first scene's starter: it loads the game's asset scene and acquires the managers the
    /// game uses, with the spawn controller that a server needs (again after each server stops,
    /// while it is the active starter), and loads the default loading screen, hidden.
    /// </summary>
    public class GameInitialiser : SceneInitialiser
    {
        public const string AssetSceneName = "GameAssets";

        public TimingManager TimingManager { get; private set; }
        public StatusLoggingManager StatusLoggingManager { get; private set; }
        public GameDataManager DataManager { get; private set; }
        public FileManager FileManager { get; private set; }
        public AudioManager AudioManager { get; private set; }
        public KeyboardManager KeyboardManager { get; private set; }
        public LocalNotificationManager LocalNotificationManager { get; private set; }
        public TouchManager TouchManager { get; private set; }
        public RestManager RestManager { get; private set; }
        public PeerToPeerManager PeerToPeerManager { get; private set; }
        public UiManager UiManager { get; private set; }
        public UiRenderTextureManager UiRenderTextureManager { get; private set; }
        public GameLoadingScreenManager LoadingScreenManager { get; private set; }

        public GameInitialiser()
        {
            assetSceneName = AssetSceneName;
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            TimingManager = AcquireManager<TimingManager>();
            StatusLoggingManager = AcquireManager<StatusLoggingManager>();
            DataManager = AcquireManager<GameDataManager>();
            FileManager = AcquireManager<FileManager>();
            AudioManager = AcquireManager<AudioManager>();
            KeyboardManager = AcquireManager<KeyboardManager>();
            LocalNotificationManager = AcquireManager<LocalNotificationManager>();
            TouchManager = AcquireManager<TouchManager>();
            RestManager = AcquireManager<RestManager>();
            PeerToPeerManager = AcquireManager<PeerToPeerManager>();
            UiManager = AcquireManager<UiManager>();
            UiManager.LocalisationConverter = DataManager;
            UiRenderTextureManager = AcquireManager<UiRenderTextureManager>();
            LoadingScreenManager = AcquireManager<GameLoadingScreenManager>();
            if (!LoadingScreenManager.Initialised)
                LoadingScreenManager.Initialise(false);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            PeerToPeerManager.AcquireSpawnController<GameSpawnController>();
            // Again after each server stop, below the manager's own listener, which disposes the
            // old one.
            NotificationManager.Listen(this, new NotificationTriggerAction<ServerStoppedNotification>(notification => PeerToPeerManager.AcquireSpawnController<GameSpawnController>(), -1));
        }

        protected override void OnDeactivate()
        {
            // A replacing starter acquires its own; a manager it drops shuts down without one.
            NotificationManager.StopListener<ServerStoppedNotification>(this);

            base.OnDeactivate();
        }
    }
}
