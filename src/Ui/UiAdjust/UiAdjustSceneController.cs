/*
 * Coordinates every adjuster in its own scene. Awake collects all UiAdjustComponent instances
 * under the scene's root objects. Start applies the current display type and orientation, and
 * Update applies them again when the screen orientation changes. The serialized forceAdjustType
 * picks the display type; when it is UseDefault, DeviceIsIPhoneX decides whether any adjustment
 * runs.
 */
using UnityEngine;
using Lanvivia.Collections.Generic;
using Lanvivia.Linq;

namespace Lanvivia.Ui.UiAdjust {
    public class UiAdjustSceneController : UnityBehaviour {
        public static bool DeviceIsIPhoneX {
            get { return false; }
        }

        [SerializeField]
        private UiAdjustDisplayType forceAdjustType = UiAdjustDisplayType.UseDefault;

        private bool hasForcedScreenOrientation;

        private ScreenOrientation lastRecordedScreenOrientation;

        private List<UiAdjustComponent> cachedUiAdjustComponents;

        public override void Awake() {
            hasForcedScreenOrientation = false;
            lastRecordedScreenOrientation = Screen.orientation;
            CacheUiAdjustBehaviours();
        }

        private void CacheUiAdjustBehaviours() {
            cachedUiAdjustComponents = new List<UiAdjustComponent>();
            // Only this component's own scene is searched. GetComponentsInChildren without
            // arguments skips inactive objects, and the list is built once, so adjusters that are
            // added or activated later are never called.
            GameObject[] rootGameObjects = gameObject.scene.GetRootGameObjects();
            foreach (var rootGameObject in rootGameObjects) {
                cachedUiAdjustComponents.AddRange(rootGameObject.GetComponentsInChildren<UiAdjustComponent>());
            }
        }

        private void Start() {
            RefreshUiPositions();
        }

        private void Update() {
            // Polls once per frame. A change of orientation is detected by comparing against the
            // last recorded orientation.
            if (!hasForcedScreenOrientation && Screen.orientation != lastRecordedScreenOrientation) {
                RefreshUiPositions();
                // The new orientation is recorded after the refresh, so each change triggers
                // exactly one refresh.
                lastRecordedScreenOrientation = Screen.orientation;
            }
        }

        private void RefreshUiPositions() {
            // A forced display type takes priority over device detection, and the live
            // Screen.orientation is still passed with it.
            if (forceAdjustType != UiAdjustDisplayType.UseDefault) {
                AdjustUiPositions(forceAdjustType, Screen.orientation);
            }
            else if (DeviceIsIPhoneX) {
                AdjustUiPositions(UiAdjustDisplayType.iPhoneX, Screen.orientation);
            }
        }

        private void AdjustUiPositions(UiAdjustDisplayType adjustType, ScreenOrientation screenOrientation) {
            // Every cached adjuster gets the same type and orientation. Each one restores its own
            // recorded value before adjusting.
            foreach (UiAdjustComponent adjustComponent in cachedUiAdjustComponents) {
                adjustComponent.AdjustUi(adjustType, screenOrientation);
            }
        }
    }
}
