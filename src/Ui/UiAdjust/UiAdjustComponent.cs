/*
 * Base type that the scene controller calls to adapt a component to a display type and screen
 * orientation.
 */
using UnityEngine;

namespace Lanvivia.Ui.UiAdjust {
    public abstract class UiAdjustComponent : UnityBehaviour {
        public abstract void AdjustUi(UiAdjustDisplayType adjustType, ScreenOrientation screenOrientation);
        
    }

}
