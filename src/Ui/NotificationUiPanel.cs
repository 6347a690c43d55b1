/*
 * A notification carrying a UiManager panel and whether it was opened or closed. It implements
 * INotification directly rather than deriving from BaseNotification.
 */
using Lanvivia.NotificationManagement;
using UnityEngine;

namespace Lanvivia.Ui
{
    public class NotificationUiPanel : INotification
    {
        public enum State
        {
            Opened = 0,
            Closed = 1
        }

        public readonly UiManager.Panel Panel;
        public readonly State PanelState;

        public NotificationUiPanel(UiManager.Panel uiPanel, State state)
        {
            Panel = uiPanel;
            PanelState = state;
        }
    }
}
