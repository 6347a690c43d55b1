/*
 * Converts RectTransforms to and from screen-space rectangles and points for a given canvas. Every
 * method first picks the camera that RectTransformUtility needs from the canvas render mode. The
 * getters project the four world corners to the screen and bound them. The setters move the pivot,
 * and in SetScreenRectangle also the anchors, then offset localPosition by the local point that
 * the target screen position maps to.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    public static class RectTransformExtensions
    {
        public enum Alignment
        {
            BottomLeft,
            TopLeft,
            TopRight,
            BottomRight,
            Centre
        }

        /// <summary>
        /// World-space and screen-space-camera canvases supply their camera. An overlay canvas and
        /// a null canvas give null, which RectTransformUtility treats as screen-space overlay.
        /// </summary>
        private static Camera GetWorldCamera(Canvas canvas)
        {
            if ((canvas != null) && (canvas.renderMode != RenderMode.ScreenSpaceOverlay))
            {
                return canvas.worldCamera;
            }
            return null;
        }

        public static Rect GetScreenRectangle(this RectTransform transform, Canvas canvas)
        {
            var camera = GetWorldCamera(canvas);
            var fourCorners = new Vector3[4];

            // Any rotation of the transform is folded into the axis-aligned box that the loop
            // below grows to enclose all four projected corners.
            transform.GetWorldCorners(fourCorners);

            Vector3 corner = RectTransformUtility.WorldToScreenPoint(camera, fourCorners[0]);
            var rectangle = Rect.MinMaxRect(corner.x, corner.y, corner.x, corner.y);

            for (int i = 1; i < 4; i++)
            {
                corner = RectTransformUtility.WorldToScreenPoint(camera, fourCorners[i]);

                rectangle.xMin = Mathf.Min(rectangle.xMin, corner.x);
                rectangle.xMax = Mathf.Max(rectangle.xMax, corner.x);
                rectangle.yMin = Mathf.Min(rectangle.yMin, corner.y);
                rectangle.yMax = Mathf.Max(rectangle.yMax, corner.y);
            }

            return rectangle;
        }

        public static Vector2 GetScreenPosition(this RectTransform transform, Canvas canvas)
        {
            return GetScreenPosition(transform, canvas, transform.pivot);
        }

        public static Vector2 GetScreenPosition(this RectTransform transform, Canvas canvas, Vector2 pivot)
        {
            var rect = GetScreenRectangle(transform, canvas);

            // Pivot components interpolate between the edges: pivot (0.5, 0) on a box spanning x
            // 100..300 and y 50..150 gives (200, 50).
            return new Vector2(Mathf.Lerp(rect.xMin, rect.xMax, pivot.x), Mathf.Lerp(rect.yMin, rect.yMax, pivot.y));
        }

        public static void SetScreenRectangle(this RectTransform transform, Canvas canvas, Rect rectangle)
        {
            var camera = GetWorldCamera(canvas);

            var bottomLeft = new Vector2(rectangle.xMin, rectangle.yMin);
            var topRight = new Vector2(rectangle.xMax, rectangle.yMax);

            // Anchors collapse to a single centre point, so sizeDelta below equals the rect's
            // size, and the local points are measured from the rect's own centre.
            transform.anchorMin = new Vector2(0.5f, 0.5f);
            transform.anchorMax = new Vector2(0.5f, 0.5f);
            transform.pivot = new Vector2(0.5f, 0.5f);

            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, bottomLeft, camera, out var localBottomLeft);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, topRight, camera, out var localTopRight);

            // For example, local corners (-50, -20) and (150, 80) shift the rect by (50, 30) and
            // size it 200 by 100. The offset is in the transform's own space but is added to
            // localPosition, so it lands exactly only with unit scale and no rotation.
            var localPosition = (localBottomLeft + localTopRight) / 2;
            var localSize = localTopRight - localBottomLeft;

            transform.localPosition += new Vector3(localPosition.x, localPosition.y, 0f);
            transform.sizeDelta = localSize;
        }

        public static void SetScreenPosition(this RectTransform transform, Canvas canvas, Vector2 position, Alignment alignment)
        {
            Vector3 pivot;

            // Each alignment names the pivot corner that ends up on the given screen position, and
            // Centre uses the middle.
            switch (alignment)
            {
                case Alignment.BottomLeft:
                    pivot = new Vector2(0, 0);
                    break;
                case Alignment.TopLeft:
                    pivot = new Vector2(0, 1);
                    break;
                case Alignment.TopRight:
                    pivot = new Vector2(1, 1);
                    break;
                case Alignment.BottomRight:
                    pivot = new Vector2(1, 0);
                    break;
                case Alignment.Centre:
                    pivot = new Vector2(0.5f, 0.5f);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("alignment");
            }

            SetScreenPosition(transform, canvas, position, pivot);
        }

        public static void SetScreenPosition(this RectTransform transform, Canvas canvas, Vector2 position, Vector2 pivot)
        {
            Camera camera = GetWorldCamera(canvas);

            transform.anchorMin = new Vector2(0.5f, 0.5f);
            transform.anchorMax = new Vector2(0.5f, 0.5f);
            transform.pivot = pivot;

            // The local point is measured from the newly set pivot, so adding it to localPosition
            // moves that pivot onto the screen position; z is left unchanged.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, position, camera, out var localPosition);

            transform.localPosition += new Vector3(localPosition.x, localPosition.y, 0f);
        }
    }
}
