using System;
using Lanvivia.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A class used to unity-ify Masking logic (or any other screen space occlusion logic).
    /// Provides a rect that describes where the screen space occludes.
    /// </summary>
    public class Occluder : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        /// <summary>
        /// If specified, keeps checking number (should be either 0 or 1), image must be fully opaque (ala 1) to be viable.
        /// </summary>
        [SerializeField]
        private string imageAlphaShaderProperty;

        private List<CanvasGroup> canvasGroupList = new List<CanvasGroup>();

        /// <summary>
        /// Product of the listed CanvasGroup alphas, for example 1 × 0.5 = 0.5. Returns 1 when the
        /// list is empty.
        /// </summary>
        public float Alpha
        {
            get
            {
                float alpha = 1f;

                foreach (var canvasGroup in this.canvasGroupList)
                {
                    alpha *= canvasGroup.alpha;
                }

                return alpha;
            }
        }

        public bool GetOccludedArea(out Rect area)
        {
            // Only an active image on a canvas, with Alpha exactly 1, counts; any fade below 1
            // rules it out.
            if (Alpha == 1f &&
                image != null &&
                image.canvas != null &&
                image.IsActive())
            {
                float alphaShaderValue = 1f;

                // When a property name is set, that shader float must also read exactly 1.
                if (!String.IsNullOrEmpty(imageAlphaShaderProperty))
                {
                    alphaShaderValue =
                        image.material.GetFloat(imageAlphaShaderProperty);
                }

                if (alphaShaderValue == 1f)
                {
                    area = image.rectTransform.GetScreenRectangle(image.canvas);
                    return true;
                }
            }

            // Always assigned, as out requires; it holds the default Rect when the result is
            // false.
            area = default(Rect);
            return false;
        }

        /// <summary>
        /// Unity message sent when a CanvasGroup in the hierarchy changes. Until it runs the list
        /// is empty and Alpha is 1.
        /// </summary>
        private void OnCanvasGroupChanged()
        {
            this.canvasGroupList.Clear();

            for (
                Transform currentTransform = transform;
                currentTransform != null;
                currentTransform = currentTransform.parent
            )
            {
                this.canvasGroupList.AddRange(currentTransform.GetComponents<CanvasGroup>());
            }
        }
    }
}
