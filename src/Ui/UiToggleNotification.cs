/*
 * Notification carrying a toggle data node and its new ticked state. Both are set once, in the
 * constructor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ExtendedSerialisationBehaviour;
using Lanvivia.NotificationManagement;

namespace Lanvivia.Ui {
    public class UiToggleNotification : BaseNotification {
        public readonly UiDataStorageNodeToggle Data;
        public readonly bool Ticked;

        public UiToggleNotification(UiDataStorageNodeToggle toggleData, bool isTicked) {
            Data = toggleData;
            Ticked = isTicked;
        }
    }
}
