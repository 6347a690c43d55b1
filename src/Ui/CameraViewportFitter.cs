using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A class to help automatically resize the viewport of a camera, 
    /// such that it encases(aka fits) a rect from a specified canvas.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraViewportFitter : MonoBehaviour
    {
        [SerializeField]
        private RectTransform rectTransform;

        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private Camera targetCamera;

        /// <summary>
        /// All three references must be set; otherwise the component disables itself and Update
        /// never runs Refresh.
        /// </summary>
        protected virtual void Start()
        {
            if (rectTransform != null && 
                targetCamera != null && 
                canvas != null)
            {
                Refresh();
            }
            else
            {
                this.enabled = false;
            }
        }

        protected virtual void Update()
        {
            Refresh();
        }

        protected void Refresh()
        {
            // Grab our cache variables.
            Camera canvasCamera = canvas.worldCamera;

            // Get the world space corners of our rect.
            Vector3[] worldRectCorners = new Vector3[4];
            // Starts inverted (xMin 1, xMax 0), so the first corner's Min and Max replace the
            // starting bounds.
            Rect viewportRect = new Rect(1, 1, -1, -1);

            rectTransform.GetWorldCorners(worldRectCorners);
            targetCamera.rect = viewportRect;

            foreach (var worldRectCorner in worldRectCorners)
            {
                // Convert from world point to screenpoint to canvas relative point.
                Vector3 worldToScreenPoint = RectTransformUtility.WorldToScreenPoint(canvasCamera, worldRectCorner);
                // Dividing by the screen size gives normalised viewport coordinates. For example,
                // x 540 on a 1080-wide screen becomes 0.5.
                Vector2 screenPointToCanvasPoint =
                    new Vector2(worldToScreenPoint.x / Screen.width, worldToScreenPoint.y / Screen.height);

                viewportRect.xMin = Mathf.Min(viewportRect.xMin, screenPointToCanvasPoint.x);
                viewportRect.xMax = Mathf.Max(viewportRect.xMax, screenPointToCanvasPoint.x);
                viewportRect.yMin = Mathf.Min(viewportRect.yMin, screenPointToCanvasPoint.y);
                viewportRect.yMax = Mathf.Max(viewportRect.yMax, screenPointToCanvasPoint.y);
            }

            // Set final viewport.
            targetCamera.rect = viewportRect;
        }
    }
}
