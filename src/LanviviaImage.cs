using UnityEngine;

namespace Lanvivia
{
    /// <summary>
    /// A UI image whose sprite, colour and material can be overridden, as in an editor preview.
    /// </summary>
    public class LanviviaImage : UnityEngine.UI.Image
    {
        public Color? overrideColour;
        public Material overrideMaterial;
    }
}
