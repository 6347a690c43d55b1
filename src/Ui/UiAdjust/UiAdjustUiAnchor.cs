/*
 * Adjusts a RectTransform's four edge offsets for a given display type and orientation. The
 * offsets are handled as an AnchorInfo value with left, right, top and bottom fields, and the base
 * restores the recorded offsets before this class adds a per-edge delta.
 */
using Lanvivia.Linq;
using UnityEngine;

namespace Lanvivia.Ui.UiAdjust {
    public class UiAdjustUiAnchor : UiAdjustGeneric<AnchorInfo> {
        [System.Serializable]
        protected class AdjustInfoAnchor : AdjustInfo {}

        [SerializeField]
        private AdjustInfoAnchor[] adjustInfos;

        private RectTransform cachedRectTransform;

        protected override Lanvivia.Collections.Generic.IEnumerable<AdjustInfo> AdjustInfos {
            get { return adjustInfos.Cast<AdjustInfo>(); }
        }

        protected override void CacheUiComponent() {
            cachedRectTransform = GetComponent<RectTransform>();
        }

        protected override AnchorInfo CurrentUiValue {
            // Reads offsetMin.x, offsetMax.x, offsetMax.y and offsetMin.y in that order.
            // SetUiValue and ApplyAdjustDelta map left and bottom to offsetMin and right and top
            // to offsetMax.
            get { return new AnchorInfo(cachedRectTransform.offsetMin.x, cachedRectTransform.offsetMax.x, cachedRectTransform.offsetMax.y, cachedRectTransform.offsetMin.y); }
        }

        protected override void SetUiValue(AnchorInfo setValue) {
            cachedRectTransform.offsetMin = new Vector2(setValue.left, setValue.bottom);
            cachedRectTransform.offsetMax = new Vector2(setValue.right, setValue.top);
        }

        protected override void ApplyAdjustDelta(AnchorInfo deltaAdjust) {
            // Each edge delta is added separately. A top of -44 lowers offsetMax.y by 44 and so
            // moves the top edge down. A left of 20 moves the left edge right by 20.
            cachedRectTransform.offsetMin += new Vector2(deltaAdjust.left, deltaAdjust.bottom);
            cachedRectTransform.offsetMax += new Vector2(deltaAdjust.right, deltaAdjust.top);
        }

    }
}
