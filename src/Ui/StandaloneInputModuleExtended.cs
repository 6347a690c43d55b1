using System;
using Lanvivia.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    /// <inheritdoc />
    /// <summary>
    /// A stanard input module which extends the default
    /// to provide valid tap checks.
    /// </summary>
    public class StandaloneInputModuleExtended : StandaloneInputModule
    {
        /// <summary>
        /// An object which contains information regarding a touch on the screen.
        /// </summary>
        public class TouchedObjectInfo
        {
            /// <summary>
            /// The raycast hit, and the Button on it or on its nearest parent. The Button is null
            /// when there is none.
            /// </summary>
            public readonly GameObject touchedObject;
            public readonly GameObject relatedPressableObject;

            public TouchedObjectInfo(GameObject initialTouchedObject, GameObject initialRelatedPressableObject)
            {
                touchedObject = initialTouchedObject;
                relatedPressableObject = initialRelatedPressableObject;
            }

            /// <summary>
            /// True if a valid button UI object is pressed.
            /// </summary>
            public bool IsPressable => relatedPressableObject != null;

            /// <summary>
            /// True if this holds any gameobject in the touched object.
            /// </summary>
            public bool HasObject => touchedObject != null;
        }

        /// <summary>
        /// Consists of a touch and when that touch had been received,
        /// this is so multiple touches can be processed and know when they
        /// occurred on what UI elements.
        /// </summary>
        private class TouchUiInteractionInfo
        {
            /// <summary>
            /// The object hit on touch down, kept until an up with the same touchId arrives.
            /// </summary>
            public readonly TouchedObjectInfo OnTouchDownUiObject;
            public readonly int touchId;

            public TouchUiInteractionInfo(TouchedObjectInfo initialTouchObject, int initialTouchId)
            {
                OnTouchDownUiObject = initialTouchObject;
                touchId = initialTouchId;
            }
        }

        /// <summary>
        /// Tag which is used to determine that a UI element is a decoy, <br/>
        /// thus ignore it. 
        /// </summary>
        private const string InvisibleUiTag = "InvisibleUI";

        /// <summary>
        /// An action to be sent when a valid 'tap' on a particular UI object has been processed.
        /// </summary>
        public event Action<TouchedObjectInfo> validTapOnUiObjectEvent;

        /// <summary>
        /// List of all of the touches that have touched a UI element.
        /// </summary>
        private Collections.Generic.List<TouchUiInteractionInfo> uiInteractionTouches;

        private int TotalMaxTouches {
            get { return 5; }
        }

        /// <inheritdoc />
        /// <summary>
        /// Returns true if the pointer id is over a ui object
        /// within the canvas.
        /// 
        /// Will return false if the object is of certain tag <br/>
        /// which represents invisible UI.
        /// </summary>
        /// <param name="pointerId">The pointerId to check.</param>
        /// <returns></returns>
        public override bool IsPointerOverGameObject(int pointerId)
        {
            // A pointer over an object tagged InvisibleUiTag reports false, so callers treat it as
            // not over UI. Only the entered object's own tag is checked, not its parents'.
            var eventData = GetLastPointerEventData(pointerId);
            if (eventData != null && eventData.pointerEnter != null)
            {
                var rayCastObject = eventData.pointerEnter;
                if (rayCastObject.tag != InvisibleUiTag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called when a touch had been identified on a valid UI gameobject.
        /// </summary>
        /// <param name="pointerEvent">The pointer event that triggered the touch.</param>
        private void OnTouchDown(PointerEventData pointerEvent)
        {
            var info = GetPressedObjectInfo(pointerEvent);
            var touchUiInteraction = new TouchUiInteractionInfo(info, pointerEvent.pointerId);
            // Each down adds an entry. Entries are removed only when an up with the same pointer
            // id arrives.
            uiInteractionTouches.Add(touchUiInteraction);
        }

        /// <summary>
        /// Called when the touch has been lifted on a valid UI element.
        /// </summary>
        /// <param name="pointerEvent">The pointer event that triggered the touch.</param>
        private void OnTouchUp(PointerEventData pointerEvent)
        {
            var onUpElementInfo = GetPressedObjectInfo(pointerEvent);

            // Entries are appended in order, so the first match is the oldest down for this
            // pointer. Only that one is consumed.
            for (var i = 0; i < uiInteractionTouches.Count; i++)
            {
                var touchUiInteraction = uiInteractionTouches[i];
                if (touchUiInteraction.touchId == pointerEvent.pointerId)
                {
                    // A tap needs the same object or the same Button at down and up. Only the
                    // object under the lift is checked against the decoy tag.
                    if (GetHasTouchedAndLiftedOnSameUiObject(touchUiInteraction.OnTouchDownUiObject, onUpElementInfo))
                    {
                        // Ensure that the lifting didn't occur on the a deocy object
                        if (onUpElementInfo.touchedObject.tag != InvisibleUiTag)
                        {
                            validTapOnUiObjectEvent?.Invoke(onUpElementInfo);
                        }
                    }

                    // The entry is removed whether or not it counted as a tap.
                    uiInteractionTouches.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true if the same pressable UI element was pressed 
        /// on touch down and up.
        /// </summary>
        /// <param name="OnTouchDownUiObject">Touched object identified on down.</param>
        /// <param name="OnTouchUpUiObject">Touched object identified on up.</param>
        /// <returns></returns>
        public bool GetHasTouchedAndLiftedOnSameUiObject(TouchedObjectInfo OnTouchDownUiObject, TouchedObjectInfo OnTouchUpUiObject)
        {
            // Nothing was touched on down, so there is nothing to compare
            if (OnTouchDownUiObject.touchedObject == null)
            {
                return false;
            }

            // Check if the elements touched are the same
            if (OnTouchDownUiObject.touchedObject == OnTouchUpUiObject.touchedObject)
            {
                // The same hit object counts even when it is not a Button, so IsPressable can be
                // false on a reported tap.
                return true;
            }

            // Otherwise check if the same pressable object was involved
            if (OnTouchDownUiObject.relatedPressableObject != null && OnTouchDownUiObject.relatedPressableObject == OnTouchUpUiObject.relatedPressableObject)
            {
                // Different children of one Button still count as one tap.
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        /// <summary>
        /// Called when touches need to be processed.
        /// </summary>
        public override void Process()
        {
            //Ensure there are valid touch objects
            if (uiInteractionTouches == null)
            {
                // This is created lazily here. OnTouchDown and OnTouchUp are only called from
                // Process, below this point.
                uiInteractionTouches = new Collections.Generic.List<TouchUiInteractionInfo>();
            }

            // If touch count > 0, each time a touch has occurred on mobile
            if (Input.touchCount > 0)
            {
                for (var i = 0; i < Input.touchCount; i++)
                {
                    var touch = Input.touches[i];

                    // The pressed and released out flags are required by GetTouchPointerEventData
                    // but not used here.
                    var pressed = false;
                    var released = false;
                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                        {
                            OnTouchDown(GetTouchPointerEventData(touch, out pressed, out released));
                            break;
                        }
                        case TouchPhase.Canceled:
                        {
                            // A cancelled touch takes the same up path, so it can still raise a
                            // tap if it ended over the same object.
                            OnTouchUp(GetTouchPointerEventData(touch, out pressed, out released));
                            break;
                        }
                        case TouchPhase.Ended:
                        {
                            OnTouchUp(GetTouchPointerEventData(touch, out pressed, out released));
                            break;
                        }
                    }
                }
            }
            else
            {
                // The mouse path runs only when there are no touches. The left-button data (id -1)
                // is what the base module stored on its previous Process, because base.Process
                // runs after this.
                var pointerEvent = GetLastPointerEventData(-1);

                if (Input.GetMouseButtonDown(0))
                {
                    if (pointerEvent != null)
                    {
                        OnTouchDown(pointerEvent);
                    }
                }

                if (Input.GetMouseButtonUp(0))
                {
                    if (pointerEvent != null)
                    {
                        OnTouchUp(pointerEvent);
                    }
                }
            }

            // Tap tracking runs before base.Process, so taps are raised before the base module
            // dispatches this frame's pointer events.
            base.Process();
        }

        /// <summary>
        /// Gets the <see cref="TouchedObjectInfo"/> from a <see cref="PointerEventData"/> instance.
        /// </summary>
        /// <param name="pointerEvent">The pointer event that was triggered.</param>
        /// <returns>An instance of <see cref="TouchedObjectInfo"/>, null if none found.</returns>
        protected TouchedObjectInfo GetPressedObjectInfo(PointerEventData pointerEvent)
        {
            if (pointerEvent == null)
            {
                // A null event gives an empty info rather than null, so callers can read its
                // fields directly.
                return new TouchedObjectInfo(null, null);
            }

            var rayCastObject = pointerEvent.pointerCurrentRaycast.gameObject;
            GameObject pressableObject = null;

            if (rayCastObject != null)
            {
                // The hit object's own Button wins. Otherwise the nearest parent Button is used.
                var button = rayCastObject.GetComponent<Button>();
                if (button == null)
                {
                    button = rayCastObject.GetComponentInParent<Button>();
                }
                if (button != null)
                {
                    pressableObject = button.gameObject;
                }
            }

            return new TouchedObjectInfo(rayCastObject, pressableObject);
        }
    }
}
