using Lanvivia.Linq;
using UnityEngine;

namespace Lanvivia.Ui.UiAdjust {
    /// <summary>
    /// Serialised vector entries for adjusters whose target is a single vector.
    /// </summary>
    public abstract class UiAdjustVector3 : UiAdjustGeneric<Vector3> {
        [System.Serializable]
        protected class AdjustInfoVector3 : AdjustInfo {

        }

        [SerializeField]
        protected AdjustInfoVector3[] adjustInfos;

        protected override Lanvivia.Collections.Generic.IEnumerable<AdjustInfo> AdjustInfos {
            get { return adjustInfos.Cast<AdjustInfo>(); }
        }
    }
}
