// A stand-in for the engine's rectangle transform, not the engine: the layout values the UI sets,
// kept as given; no layout is computed, so the rectangle is the size delta around the pivot at the
// centre.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 sizeDeltaValue;
        [SerializeField] private Vector2 anchoredPositionValue;

        protected RectTransform()
        {
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return anchoredPositionValue; }
            set { anchoredPositionValue = value; }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDeltaValue.x * 0.5f, -sizeDeltaValue.y * 0.5f, sizeDeltaValue.x, sizeDeltaValue.y); }
        }
    }
}
