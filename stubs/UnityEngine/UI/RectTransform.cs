// A stand-in for the engine's rectangle transform, not the engine: the layout values the UI sets,
// with the rectangle worked out from the anchors, pivot and size within the parent's rectangle.
// Moving the anchored position or the anchors' reference point moves the local position with it.
// On screen, a point's world x and y are its screen position (an overlay canvas).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        [SerializeField] private Vector2 sizeDeltaValue;
        [SerializeField] private Vector2 anchoredPositionValue;
        [SerializeField] private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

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
            set { localPosition += (Vector3)(value - anchoredPositionValue); anchoredPositionValue = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPositionValue.x, anchoredPositionValue.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }

        /// <summary>
        /// The lower left corner's offset from the lower left anchor.
        /// </summary>
        public Vector2 offsetMin
        {
            get { return anchoredPositionValue - Vector2.Scale(sizeDeltaValue, pivotValue); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDeltaValue -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivotValue);
            }
        }

        /// <summary>
        /// The upper right corner's offset from the upper right anchor.
        /// </summary>
        public Vector2 offsetMax
        {
            get { return anchoredPositionValue + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDeltaValue += offset;
                anchoredPosition += Vector2.Scale(offset, pivotValue);
            }
        }

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { Vector2 point = AnchorPoint; anchorMinValue = value; localPosition += (Vector3)(AnchorPoint - point); }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { Vector2 point = AnchorPoint; anchorMaxValue = value; localPosition += (Vector3)(AnchorPoint - point); }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; }
        }

        private Vector2 ParentSize
        {
            get
            {
                var parentRect = parent as RectTransform;
                return parentRect != null ? parentRect.rect.size : Vector2.zero;
            }
        }

        /// <summary>
        /// The point between the anchors, at the pivot's share, that the anchored position is from.
        /// </summary>
        private Vector2 AnchorPoint
        {
            get { return Vector2.Scale(ParentSize, anchorMinValue + Vector2.Scale(anchorMaxValue - anchorMinValue, pivotValue)); }
        }

        /// <summary>
        /// The size is the anchors' share of the parent's size plus sizeDelta; the pivot sits at
        /// the local origin.
        /// </summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, anchorMaxValue - anchorMinValue) + sizeDeltaValue;
                return new Rect(-size.x * pivotValue.x, -size.y * pivotValue.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = sizeDeltaValue;
            delta[i] = size - ParentSize[i] * (anchorMaxValue[i] - anchorMinValue[i]);
            sizeDeltaValue = delta;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            Vector2 min = anchorMinValue, max = anchorMaxValue, delta = sizeDeltaValue, position = anchoredPositionValue;
            min[i] = max[i] = end ? 1f : 0f;
            delta[i] = size;
            position[i] = end ? -inset - size * (1f - pivotValue[i]) : inset + size * pivotValue[i];
            anchorMin = min;
            anchorMax = max;
            sizeDeltaValue = delta;
            anchoredPosition = position;
        }

        /// <summary>
        /// Bottom left, top left, top right, bottom right.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return new Vector2(worldPoint.x, worldPoint.y);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
