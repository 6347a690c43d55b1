/*
 * A Graphic whose material and vertex dirty calls do nothing, so changes never trigger a material
 * or mesh rebuild through them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public class NonDrawingGraphic : UnityEngine.UI.Graphic
    {
        public override void SetMaterialDirty()
        {
            return;
        }

        public override void SetVerticesDirty()
        {
            return;
        }
    }
}
