// A stand-in for the engine's canvas, not the engine: its mode, camera and scale are kept as set.
// A root overlay canvas covers the screen when its scale is set. Once a frame (and when forced) a
// root canvas runs its layout pass: an overlay one covers the screen again, then the layout inputs
// and layouts of the layout elements and controllers under it, then the rebuild of its graphics
// whose rectangle changed or that were marked dirty.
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

        private float scaleFactorValue = 1f;

        public float scaleFactor
        {
            get { return scaleFactorValue; }
            set { scaleFactorValue = value; CoverScreen(); }
        }

        public static void ForceUpdateCanvases()
        {
            foreach (Canvas canvas in Host.LiveComponents<Canvas>())
            {
                canvas.EngineUpdate();
            }
        }

        private bool IsRoot
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }

        /// <summary>
        /// Placed on the screen by its pivot, sized to the screen over its scale and scaled by it.
        /// </summary>
        private void CoverScreen()
        {
            if (renderModeValue == RenderMode.ScreenSpaceOverlay && IsRoot)
            {
                var rectTransform = (RectTransform)transform;
                var screen = new Vector2(Screen.width, Screen.height);
                rectTransform.localPosition = Vector2.Scale(screen, rectTransform.pivot);
                rectTransform.sizeDelta = screen / scaleFactorValue;
                rectTransform.localScale = new Vector3(scaleFactorValue, scaleFactorValue, scaleFactorValue);
            }
        }

        internal override void EngineUpdate()
        {
            if (!isActiveAndEnabled || !IsRoot)
            {
                return;
            }
            CoverScreen();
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
