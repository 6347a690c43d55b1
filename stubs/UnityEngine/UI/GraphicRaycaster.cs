// A stand-in for the engine's UI ray caster, not the engine: it hits the enabled ray-cast-target
// graphics under its object whose screen rectangle holds the point, topmost (drawn last) first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var corners = new Vector3[4];
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; --i)
            {
                Graphic graphic = graphics[i];
                if (!graphic.raycastTarget || !graphic.IsActive() || graphic.rectTransform == null)
                {
                    continue;
                }
                graphic.rectTransform.GetWorldCorners(corners);
                Vector2 min = RectTransformUtility.WorldToScreenPoint(null, corners[0]);
                Vector2 max = RectTransformUtility.WorldToScreenPoint(null, corners[2]);
                if (Rect.MinMaxRect(min.x, min.y, max.x, max.y).Contains(eventData.position))
                {
                    resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject });
                }
            }
        }
    }
}
