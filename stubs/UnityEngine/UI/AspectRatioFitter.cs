// A stand-in for the engine's aspect ratio fitter, not the engine: only its modes.
namespace UnityEngine.UI
{
    public class AspectRatioFitter : MonoBehaviour
    {
        public enum AspectMode
        {
            None,
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent
        }
    }
}
