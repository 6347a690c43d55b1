/*
 * Runs the restore-then-adjust cycle shared by the adjusters. Awake caches the target component
 * and records its value. Each AdjustUi call puts that value back and then applies the first entry
 * whose display type and orientation both match. Subclasses only supply how to read the value,
 * write it, and apply an entry.
 */
using UnityEngine;
using Lanvivia.Linq;

namespace Lanvivia.Ui.UiAdjust {
    public abstract class UiAdjustGeneric<TAdjust> : UiAdjustComponent {
        [System.Serializable]
        protected class AdjustInfo {
            public ScreenOrientation screenOrientation;
            public TAdjust adjustDelta;
            public UiAdjustDisplayType adjustType = UiAdjustDisplayType.iPhoneX;
        }

        private TAdjust unadjustedValue;

        protected abstract Lanvivia.Collections.Generic.IEnumerable<AdjustInfo> AdjustInfos { get; }

        protected abstract void CacheUiComponent();

        protected abstract TAdjust CurrentUiValue { get; }

        protected abstract void SetUiValue(TAdjust setValue);

        protected abstract void ApplyAdjustDelta(TAdjust deltaAdjust);

        public sealed override void Awake() {
            CacheUiComponent();
            // The value is captured once, here. A value that other code sets after Awake is
            // overwritten by the next AdjustUi.
            unadjustedValue = CurrentUiValue;
        }

        public sealed override void AdjustUi(UiAdjustDisplayType adjustType, ScreenOrientation screenOrientation) {
            // Restoring first stops additive deltas from stacking. Two calls with the same entry
            // leave x + d, not x + 2d, and switching to an orientation with no entry returns to x.
            SetUiValue(unadjustedValue);

            // Only the first matching entry is used, so later duplicates are ignored. When nothing
            // matches, the restored value stays.
            AdjustInfo calculatedInfo = AdjustInfos.FirstOrDefault(item => item.adjustType == adjustType && item.screenOrientation == screenOrientation);
            if (calculatedInfo != null) {
                ApplyAdjustDelta(calculatedInfo.adjustDelta);
            }
        }

    }
}
