// A stand-in for the engine's part in UI input, not the engine: what a user's finger does to the
// UI controls.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        public static void DragSlider(Slider slider, float value)
        {
            slider.value = value;
        }

        public static void ClickToggle(Toggle toggle)
        {
            toggle.isOn = !toggle.isOn;
        }

        /// <summary>
        /// A left-button drag on the view, by each move in turn, that lets go at the velocity (in
        /// units a second).
        /// </summary>
        public static void DragScrollView(ScrollRect scrollRect, Vector2 velocity, params Vector2[] moves)
        {
            var eventData = new PointerEventData { button = PointerEventData.InputButton.Left };
            scrollRect.OnBeginDrag(eventData);
            foreach (Vector2 move in moves.Length > 0 ? moves : new[] { Vector2.zero })
            {
                eventData.delta = move;
                scrollRect.OnDrag(eventData);
            }
            scrollRect.velocity = velocity;
            scrollRect.OnEndDrag(eventData);
        }
    }
}
