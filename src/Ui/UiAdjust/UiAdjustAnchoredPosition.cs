/*
 * Moves a RectTransform's 3D anchored position for a given display type and screen orientation.
 * The base class records the starting position, restores it on each call, and then adds the
 * configured offset.
 */
using UnityEngine;

namespace Lanvivia.Ui.UiAdjust {
    public class UiAdjustAnchoredPosition : UiAdjustVector3 {
        private RectTransform cachedRectTransform;

        protected override void CacheUiComponent() {
            cachedRectTransform = GetComponent<RectTransform>();
        }

        protected override Vector3 CurrentUiValue {
            get { return cachedRectTransform.anchoredPosition3D; }
        }

        protected override void SetUiValue(Vector3 setValue) {
            cachedRectTransform.anchoredPosition3D = setValue;
        }

        protected override void ApplyAdjustDelta(Vector3 deltaAdjust) {
            // The offset is added to the restored position, not assigned. A delta of (0, -40, 0)
            // from a start of (10, 100, 0) gives (10, 60, 0).
            cachedRectTransform.anchoredPosition3D += deltaAdjust;
        }

    }
}
