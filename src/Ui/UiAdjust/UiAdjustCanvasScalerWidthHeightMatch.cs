/*
 * Sets a CanvasScaler's width/height match weight for a given display type and orientation. The
 * starting weight is restored before each adjustment.
 */
using UnityEngine;
using Lanvivia.Ui;
using UnityEngine.UI;

namespace Lanvivia.Ui.UiAdjust {
    public class UiAdjustCanvasScalerWidthHeightMatch : UiAdjustFloat {
        private CanvasScaler cachedCanvasScaler;

        protected override void CacheUiComponent() {
            cachedCanvasScaler = GetComponent<CanvasScaler>();
        }

        protected override float CurrentUiValue {
            get { return cachedCanvasScaler.matchWidthOrHeight; }
        }

        protected override void SetUiValue(float setValue) {
            cachedCanvasScaler.matchWidthOrHeight = setValue;
        }

        protected override void ApplyAdjustDelta(float deltaAdjust) {
            // Unlike the position adjusters, the entry replaces the weight rather than adding to
            // it. An entry of 1 gives a weight of 1 whatever the starting value was.
            cachedCanvasScaler.matchWidthOrHeight = deltaAdjust;
        }

    }
}
