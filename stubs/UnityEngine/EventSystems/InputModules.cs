// A stand-in for the engine's ray casters and input modules, not the engine: a ray caster finds
// what is under a screen point; the standalone module keeps each pointer's last event, with the
// topmost object under it, for the mouse (id -1) and each finger (its id).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : MonoBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }

    public abstract class BaseInputModule : MonoBehaviour
    {
        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule
    {
        private readonly Dictionary<int, PointerEventData> pointerData = new Dictionary<int, PointerEventData>();
        private readonly List<RaycastResult> hits = new List<RaycastResult>();

        protected PointerEventData GetLastPointerEventData(int id)
        {
            PointerEventData data;
            pointerData.TryGetValue(id, out data);
            return data;
        }

        public virtual bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData data = GetLastPointerEventData(pointerId);
            return data != null && data.pointerEnter != null;
        }

        /// <summary>
        /// The finger's event, cast under its position now.
        /// </summary>
        protected PointerEventData GetTouchPointerEventData(Touch input, out bool pressed, out bool released)
        {
            pressed = input.phase == TouchPhase.Began;
            released = input.phase == TouchPhase.Ended || input.phase == TouchPhase.Canceled;
            return Cast(input.fingerId, input.position);
        }

        private PointerEventData Cast(int id, Vector2 position)
        {
            PointerEventData data = GetLastPointerEventData(id);
            if (data == null)
            {
                pointerData[id] = data = new PointerEventData(EventSystem.current) { pointerId = id };
            }
            data.delta = position - data.position;
            data.position = position;
            EventSystem.current.RaycastAll(data, hits);
            data.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : new RaycastResult();
            data.pointerEnter = data.pointerCurrentRaycast.gameObject;
            return data;
        }

        /// <summary>
        /// Casts the mouse's pointer under its position.
        /// </summary>
        public override void Process()
        {
            if (Input.touchCount == 0)
            {
                Cast(-1, Input.mousePosition);
            }
        }
    }
}
