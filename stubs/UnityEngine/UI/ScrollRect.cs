// A stand-in for the engine's scroll view, not the engine: the position and settings are kept as
// set, the content bounds follow the content's rectangle, and Host.DragScrollView drags it as a
// user would (the content does not move).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform contentValue;
        [SerializeField] private RectTransform viewportValue;
        [SerializeField] private bool horizontalValue = true;
        [SerializeField] private bool verticalValue = true;

        protected Bounds m_ContentBounds;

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

        public Vector2 normalizedPosition { get; set; }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }

        public bool IsActive()
        {
            return isActiveAndEnabled;
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void LateUpdate()
        {
            if (contentValue != null)
            {
                Rect rect = contentValue.rect;
                m_ContentBounds = new Bounds(rect.center, rect.size);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
