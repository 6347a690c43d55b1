/*
 * Moves one RectTransform's screen rectangle toward either another transform's screen rectangle
 * or, when none is set, the public rectangle field. Each frame it eases a fixed fraction of the
 * way, adding a sideways push built from the gap between the two centres.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    public class RectTransformFollower : MonoBehaviour
    {
        [SerializeField]
        private Canvas canvas = null;

        [SerializeField]
        private RectTransform rectTransform = null;

        [SerializeField]
        private RectTransform followTransform = null;

        [SerializeField]
        private float displacement = 0;

        [SerializeField]
        private float smoothing = 0.01f;

        public Rect rectangle;

        protected virtual void Update()
        {
            var currentRectangle = rectTransform.GetScreenRectangle(canvas);
            var targetRectangle = followTransform != null ? followTransform.GetScreenRectangle(canvas) : rectangle;

            var centerDisplacement = (targetRectangle.center - currentRectangle.center);
            // The x and y of the centre gap are swapped, so a vertical gap pushes horizontally and
            // a horizontal gap pushes vertically, scaled by displacement.
            var positionDisplacement = new Vector2(centerDisplacement.y, centerDisplacement.x) * displacement;

            // This ratio is frame-rate independent: smoothing 0.01 leaves 1% of the distance after
            // one second, and a 0.5 s frame moves 1 − 0.1 = 0.9 of the way.
            var smoothingRatio = 1f - Mathf.Pow(smoothing, Time.deltaTime);

            currentRectangle.center += positionDisplacement * smoothingRatio;

            var destinationRectangle = RectHelper.Lerp(currentRectangle, targetRectangle, smoothingRatio);
            rectTransform.SetScreenRectangle(canvas, destinationRectangle);
        }
    }
}
