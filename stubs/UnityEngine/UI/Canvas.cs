// A stand-in for the engine's canvas, not the engine: its mode and camera are kept as set; layout
// values are worked out when read, so there is nothing to bring up to date.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        [SerializeField] private RenderMode renderModeValue;

        public RenderMode renderMode
        {
            get { return renderModeValue; }
            set { renderModeValue = value; }
        }

        public Camera worldCamera { get; set; }

        public static void ForceUpdateCanvases()
        {
        }
    }
}
