/*
 * Extends Unity's UI GraphicRaycaster so that every raycast result list passes through an optional
 * static filter. The raycaster also registers itself with its UiPanel on start and unregisters on
 * destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public class GraphicRaycaster : UnityEngine.UI.GraphicRaycaster
    {
        /// <summary>
        /// This is static, so one filter applies to every instance. It edits the list in place and
        /// sees the whole list, including results appended earlier by other raycasters.
        /// </summary>
        public static Action<System.Collections.Generic.List<RaycastResult>>
            filterRaycastArrayDelegate;

        [SerializeField]
        UiPanel uiPanel;

        protected override void Start()
        {
            base.Start();
            uiPanel.OnRaycasterAdded(this);
        }

        /// <summary>
        /// A convenience overload that builds a pointer event with only its position set and routes
        /// it through the filtered Raycast.
        /// </summary>
        public void Raycast(
            Vector2 position,
            EventSystem eventSystem,
            List<RaycastResult> resultAppendList
        )
        {
            Raycast(
                new PointerEventData(eventSystem)
                {position = position},
                resultAppendList
            );
        }

        public override void Raycast(
            PointerEventData eventData,
            List<RaycastResult> resultAppendList
        )
        {
            base.Raycast(eventData, resultAppendList);

            // Filter raycast array.
            var callback = filterRaycastArrayDelegate;

            if (callback != null)
            {
                callback.Invoke(resultAppendList);
            }
        }

        protected override void OnDestroy()
        {
            uiPanel.OnRaycasterRemoved(this);
            base.OnDestroy();
        }
    }
}
