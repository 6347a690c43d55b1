/*
 * Moves a RectTransform's local position for a given display type and screen orientation. The base
 * restores the recorded position before this class adds the configured offset.
 */
using UnityEngine;

namespace Lanvivia.Ui.UiAdjust {
    public class UiAdjustLocalPosition : UiAdjustVector3 {
        private RectTransform cachedRectTransform;

        protected override void CacheUiComponent() {
            cachedRectTransform = GetComponent<RectTransform>();
        }

        protected override Vector3 CurrentUiValue {
            get { return cachedRectTransform.localPosition; }
        }

        protected override void SetUiValue(Vector3 setValue) {
            cachedRectTransform.localPosition = setValue;
        }

        protected override void ApplyAdjustDelta(Vector3 deltaAdjust) {
            // Adds to the restored local position. A start of (0, 200, 0) with an entry of (0,
            // -30, 0) ends at (0, 170, 0).
            cachedRectTransform.localPosition += deltaAdjust;
        }

    }
}
