// A stand-in for the engine's canvas scaler, not the engine: when enabled and every frame it sets
// its canvas's scale factor, constant or from the screen's size against the reference resolution.
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight,
            Expand,
            Shrink
        }

        [SerializeField] protected ScaleMode m_UiScaleMode;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode;
        [SerializeField] protected float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode
        {
            get { return m_UiScaleMode; }
            set { m_UiScaleMode = value; }
        }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            Handle();
        }

        protected virtual void OnDisable()
        {
            SetScaleFactor(1f);
        }

        protected virtual void Update()
        {
            Handle();
        }

        protected virtual void Handle()
        {
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                HandleScaleWithScreenSize();
            }
            else
            {
                SetScaleFactor(m_ScaleFactor);
            }
        }

        /// <summary>
        /// Width and height ratios averaged in log base 2 by the match, or the smaller (expand) or
        /// larger (shrink) ratio.
        /// </summary>
        protected virtual void HandleScaleWithScreenSize()
        {
            float width = Screen.width / m_ReferenceResolution.x, height = Screen.height / m_ReferenceResolution.y;
            float scale = m_ScreenMatchMode == ScreenMatchMode.Expand ? Mathf.Min(width, height)
                : m_ScreenMatchMode == ScreenMatchMode.Shrink ? Mathf.Max(width, height)
                : Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(width, 2f), Mathf.Log(height, 2f), m_MatchWidthOrHeight));
            SetScaleFactor(scale);
        }

        protected void SetScaleFactor(float scaleFactor)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.scaleFactor = scaleFactor;
            }
        }

        // Nothing here reads a canvas's pixels per unit.
        protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit)
        {
        }
    }
}
