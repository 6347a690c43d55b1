/*
 * Three notifications that each carry the LoadingScreen involved. LoadingScreen sends the first
 * when Display starts showing it, the second when its show transition completes, and the third
 * when its hide transition completes.
 */
using Lanvivia.NotificationManagement;
using Lanvivia.Ui;

namespace Lanvivia.Ui
{
    public class NotificationLoadingScreenStart : BaseNotification
    {
        public readonly LoadingScreen loadingScreen;

        public NotificationLoadingScreenStart(LoadingScreen loadingScreen)
        {
            this.loadingScreen = loadingScreen;
        }
    }

    public class NotificationOnLoadingScreenFullyVisible : BaseNotification
    {
        public readonly LoadingScreen loadingScreen;

        public NotificationOnLoadingScreenFullyVisible(
            LoadingScreen loadingScreen
        )
        {
            this.loadingScreen = loadingScreen;
        }
    }

    public class NotificationOnLoadingScreenFullyHidden : BaseNotification
    {
        public readonly LoadingScreen loadingScreen;

        public NotificationOnLoadingScreenFullyHidden(
            LoadingScreen loadingScreen
        )
        {
            this.loadingScreen = loadingScreen;
        }
    }
}
