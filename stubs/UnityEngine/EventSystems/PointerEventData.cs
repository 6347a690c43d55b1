// A stand-in for the engine's pointer events, not the engine: the pointer's place and button, what
// a ray cast under it hit, and the drag it makes.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData()
        {
        }

        public PointerEventData(EventSystem eventSystem)
        {
        }

        public InputButton button { get; set; }

        public int pointerId { get; set; }

        public Vector2 position { get; set; }

        /// <summary>
        /// How far the pointer moved since the last event.
        /// </summary>
        public Vector2 delta { get; set; }

        public GameObject pointerEnter { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }
}
