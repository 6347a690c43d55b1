/*
 * Places a RectTransform by a screen rectangle measured against a canvas. Setup pairs the node's
 * rectangle with the current one as the default. OnAnimate refreshes that default on each
 * animation step. RefreshTransform moves the rect only when moveRectangle is set and
 * ignoreMovement is off.
 */
using UnityEngine;
using ExtendedSerialisationBehaviour;

namespace Lanvivia.Ui {
    public class UiTransformPopulator : UiBaseTransformPopulator {
        /// <summary>
        /// Null when the transform is not a RectTransform, which Setup checks for.
        /// </summary>
        private RectTransform RectangleTransform { get { return transform as RectTransform; } }

        [SerializeField]
        private bool moveRectangle;

        [SerializeField]
        private Canvas canvas;

        private RectangleValue screenRectangle;

        protected virtual Rect DefaultScreenRectangle {
            get { return RectangleTransform.GetScreenRectangle(canvas); }
        }

        protected override Rect CurrentScreenRectangle {
            get { return RectangleTransform.GetScreenRectangle(canvas); }
            set { RectangleTransform.SetScreenRectangle(canvas, value); }
        }

        protected override bool Setup() {
            if (base.Setup() && RectangleTransform != null) {
                // base.Setup must succeed first, because transformData is read here.
                screenRectangle = new RectangleValue(transformData.screenRectangle, DefaultScreenRectangle);
                return true;
            }
            return false;
        }

        protected override void OnAnimate() {
            base.OnAnimate();
            // Keeps the default in step with where the rect currently sits on screen.
            screenRectangle.UpdateDefault(DefaultScreenRectangle);
        }

        protected override void RefreshTransform() {
            // Forces a canvas update first, so the screen rectangles are read after layout has
            // been applied.
            Canvas.ForceUpdateCanvases();
            if (!ignoreMovement && moveRectangle) {
                CurrentScreenRectangle = screenRectangle.Value;
            }
            // Passes true exactly when this class is not configured to move the rectangle itself.
            RefreshTransform(!moveRectangle);
        }
    }
}
