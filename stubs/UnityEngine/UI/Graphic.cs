// A stand-in for the engine's UI graphic, not the engine: its colour is kept as set; nothing is
// drawn or rebuilt.
namespace UnityEngine.UI
{
    public class VertexHelper
    {
    }

    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color colorValue = Color.white;

        public virtual Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void SetAllDirty()
        {
        }

        public Rect GetPixelAdjustedRect()
        {
            return rectTransform != null ? rectTransform.rect : new Rect();
        }

        protected virtual void OnPopulateMesh(VertexHelper toFill)
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        protected virtual void OnTransformParentChanged()
        {
        }

        protected virtual void OnCanvasHierarchyChanged()
        {
        }
    }
}
