// A stand-in for the engine's canvas, not the engine: its mode, camera and scale are kept as set.
// Once a frame (and when forced) a root canvas runs its layout pass: the layout inputs and layouts
// of the layout elements and controllers under it, then the rebuild of its graphics whose
// rectangle changed or that were marked dirty.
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

        public float scaleFactor { get; set; } = 1f;

        public float referencePixelsPerUnit { get; set; } = 100f;

        public static void ForceUpdateCanvases()
        {
            foreach (Canvas canvas in Host.LiveComponents<Canvas>())
            {
                canvas.EngineUpdate();
            }
        }

        internal override void EngineUpdate()
        {
            if (!isActiveAndEnabled || (transform.parent != null && transform.parent.GetComponentInParent<Canvas>() != null))
            {
                return;
            }
            UI.ILayoutElement[] elements = GetComponentsInChildren<UI.ILayoutElement>();
            UI.ILayoutController[] controllers = GetComponentsInChildren<UI.ILayoutController>();
            foreach (UI.ILayoutElement element in elements)
            {
                element.CalculateLayoutInputHorizontal();
            }
            foreach (UI.ILayoutController controller in controllers)
            {
                controller.SetLayoutHorizontal();
            }
            foreach (UI.ILayoutElement element in elements)
            {
                element.CalculateLayoutInputVertical();
            }
            foreach (UI.ILayoutController controller in controllers)
            {
                controller.SetLayoutVertical();
            }
            foreach (UI.Graphic graphic in GetComponentsInChildren<UI.Graphic>())
            {
                if (graphic.IsActive())
                {
                    graphic.Rebuild();
                }
            }
        }
    }
}
