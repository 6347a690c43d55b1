// A stand-in for the engine's scroll view, not the engine: the normalised position is worked out
// from the content's bounds in the viewport's space, and setting it moves the content. A drag
// (Host.DragScrollView) moves the content by each move on the enabled axes and keeps a velocity;
// after release the content glides on at that velocity, slowing down, and is held within its
// scrollable range.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform contentValue;
        [SerializeField] private RectTransform viewportValue;
        [SerializeField] private bool horizontalValue = true;
        [SerializeField] private bool verticalValue = true;
        [SerializeField] private bool inertiaValue = true;
        [SerializeField] private float decelerationRateValue = 0.135f;

        protected Bounds m_ContentBounds;
        private bool dragging;

        public RectTransform content
        {
            get { return contentValue; }
        }

        public RectTransform viewport
        {
            get { return viewportValue; }
        }

        public bool horizontal
        {
            get { return horizontalValue; }
            set { horizontalValue = value; }
        }

        public bool vertical
        {
            get { return verticalValue; }
            set { verticalValue = value; }
        }

        public Vector2 velocity { get; set; }

        /// <summary>
        /// 0 on an axis when the content's minimum edge meets the viewport's, 1 when its maximum
        /// edge does; an axis whose content is no larger than the viewport reads 0 or 1.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get
            {
                Bounds bounds = ContentBounds();
                Rect view = viewportValue.rect;
                var position = new Vector2();
                for (int axis = 0; axis < 2; ++axis)
                {
                    float hidden = bounds.size[axis] - view.size[axis];
                    position[axis] = hidden > 0f ? (view.position[axis] - bounds.min[axis]) / hidden : (view.position[axis] > bounds.min[axis] ? 1f : 0f);
                }
                return position;
            }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { SetNormalizedPosition(value, 1); }
        }

        public bool IsActive()
        {
            return isActiveAndEnabled;
        }

        private Bounds ContentBounds()
        {
            var corners = new Vector3[4];
            contentValue.GetWorldCorners(corners);
            Vector3 min = viewportValue.InverseTransformPoint(corners[0]);
            Vector3 max = viewportValue.InverseTransformPoint(corners[2]);
            return new Bounds((min + max) * 0.5f, max - min);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            Bounds bounds = ContentBounds();
            Rect view = viewportValue.rect;
            float hidden = bounds.size[axis] - view.size[axis];
            Vector3 position = contentValue.localPosition;
            position[axis] += view.position[axis] - value * hidden - bounds.min[axis];
            contentValue.localPosition = position;
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
            dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (contentValue == null)
            {
                return;
            }
            if (!dragging)
            {
                // Glides on at the velocity, slowing down, and stops at the ends of the range.
                Vector2 speed = velocity;
                Vector3 local = contentValue.localPosition;
                for (int axis = 0; axis < 2; ++axis)
                {
                    speed[axis] = inertiaValue && Mathf.Abs(speed[axis]) >= 1f ? speed[axis] * Mathf.Pow(decelerationRateValue, Time.deltaTime) : 0f;
                    local[axis] += speed[axis] * Time.deltaTime;
                }
                contentValue.localPosition = local;
                Rect view = viewportValue.rect;
                Bounds bounds = ContentBounds();
                Vector2 position = normalizedPosition;
                for (int axis = 0; axis < 2; ++axis)
                {
                    if (bounds.size[axis] > view.size[axis] && (position[axis] < 0f || position[axis] > 1f))
                    {
                        SetNormalizedPosition(Mathf.Clamp01(position[axis]), axis);
                        speed[axis] = 0f;
                    }
                }
                velocity = speed;
            }
            m_ContentBounds = ContentBounds();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            dragging = eventData.button == PointerEventData.InputButton.Left && IsActive();
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (dragging)
            {
                Vector2 move = new Vector2(horizontalValue ? eventData.delta.x : 0f, verticalValue ? eventData.delta.y : 0f);
                contentValue.localPosition += new Vector3(move.x, move.y, 0f);
                velocity = Time.deltaTime > 0f ? move / Time.deltaTime : Vector2.zero;
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                dragging = false;
            }
        }
    }
}
