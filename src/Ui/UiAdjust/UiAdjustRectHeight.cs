/*
 * Changes a RectTransform's sizeDelta.y for a given display type and screen orientation. The width
 * part, sizeDelta.x, is kept, and the starting value is restored before each adjustment.
 */
using UnityEngine;
using Lanvivia.Ui;

namespace Lanvivia.Ui.UiAdjust {
    public class UiAdjustRectHeight : UiAdjustFloat {
        private RectTransform cachedRectTransform;

        protected override void CacheUiComponent() {
            cachedRectTransform = GetComponent<RectTransform>();
        }

        protected override float CurrentUiValue {
            get { return cachedRectTransform.sizeDelta.y; }
        }

        protected override void SetUiValue(float setValue) {
            cachedRectTransform.sizeDelta = new Vector2(cachedRectTransform.sizeDelta.x, setValue);
        }

        protected override void ApplyAdjustDelta(float deltaAdjust) {
            // Adds the entry to the restored sizeDelta.y. A stored 100 with an entry of -20 ends
            // at 80.
            cachedRectTransform.sizeDelta = new Vector2(cachedRectTransform.sizeDelta.x, cachedRectTransform.sizeDelta.y + deltaAdjust);
        }
    }
}
