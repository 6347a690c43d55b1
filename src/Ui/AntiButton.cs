using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lanvivia.Ui
{
    /// <summary>
    /// This class implements a button-like class that when tapped, will NOT fire the onClick event if any
    /// other elements in it's hierarchy fire their onClick event. Useful for tappable panels.
    /// </summary>
    public class AntiButton : MonoBehaviour
    {
        protected virtual void Update()
        {
            // If a press and a release land in the same frame and onPressedDown has listeners, the
            // release is not handled that frame.
            if (Input.GetMouseButtonDown(0) && onPressedDown != null)
            {
                // Check that the press is on this object and not on a button among its children
                // (when we get an up event below we check the same for the release).
                if (PressedHere)
                {
                    onPressedDown.Invoke();
                }
            }
            else
            if (Input.GetMouseButtonUp(0))
            {
                // Check that the release is on this object and not on a child button.
                Action callback = onPressedUp;
                if (callback != null && PressedHere)
                {
                    callback.Invoke();
                }
            }
        }

        public event Action onPressedDown;
        public event Action onPressedUp;

        /// <summary>
        /// Raycasts all UI under the pointer. Returns true if the topmost hit is this object or one
        /// of its descendants, and not within a button below this object. Needs
        /// EventSystem.current to be set.
        /// </summary>
        private bool PressedHere
        {
            get
            {
                EventSystem currentEventSystem = EventSystem.current;
                PointerEventData pointerEventData = new PointerEventData(currentEventSystem);
                List<RaycastResult> raycastResults = new List<RaycastResult>();

                pointerEventData.position = Input.mousePosition;
                currentEventSystem.RaycastAll(pointerEventData, raycastResults);

                foreach (RaycastResult raycast in raycastResults)
                {
                    // The topmost hit decides. Find if this child element has a button component
                    // in its hierarchy below this object.
                    UnityEngine.UI.Button button = raycast.gameObject.GetComponentInParent<UnityEngine.UI.Button>();
                    return Array.FindIndex(raycast.gameObject.GetComponentsInParent<AntiButton>(), item => item == this) != -1
                        && (button == null || Array.FindIndex(button.GetComponentsInParent<AntiButton>(), item => item == this) == -1);
                }

                return false;
            }
        }
    }
}
