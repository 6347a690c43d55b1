/*
 * Shared base for float adjusters. It holds the entries set in the inspector and hands them to the
 * generic matcher as plain AdjustInfo items.
 */
using Lanvivia.Linq;
using Lanvivia.Ui;
using UnityEngine;

namespace Lanvivia.Ui.UiAdjust {
    public abstract class UiAdjustFloat : UiAdjustGeneric<float> {
        [System.Serializable]
        protected class AdjustInfoFloat : AdjustInfo {
            
        }

        [SerializeField]
        protected AdjustInfoFloat[] adjustInfos;

        protected override Lanvivia.Collections.Generic.IEnumerable<AdjustInfo> AdjustInfos {
            get { return adjustInfos.Cast<AdjustInfo>(); }
        }
    }
}
