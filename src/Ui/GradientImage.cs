/*
 * A UI image that draws with a gradient material loaded from Resources and feeds that material the
 * graphic's rectangle and two tint colours. Each instance clones the shared material, so its
 * shader values do not leak into other images. Geometry updates push the rectangle, and material
 * updates push the colours.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public class GradientImage : UnityEngine.UI.Image
    {
        /// <summary>
        /// Loaded once and shared by every GradientImage. It only serves as the template that each
        /// instance clones.
        /// </summary>
        private static Material cachedDefaultMaterial;
    
        [SerializeField]
        private Color primaryTint = Color.white;

        [SerializeField]
        private Color secondaryTint = Color.white;

        private Material clonedMaterial;

        public override Material defaultMaterial
        {
            get
            {
                if (cachedDefaultMaterial == null)
                {
                    cachedDefaultMaterial = Resources.Load<Material>("material_ui_defaultgradient");
                }

                if (clonedMaterial == null)
                {
                    // Instantiate new instance of material, as this script should not affect other objects rendered with the default material
                    // Different size panel rects.
                    clonedMaterial = Object.Instantiate<Material>(cachedDefaultMaterial);
                }

                return clonedMaterial;
            }
        }

        Vector4 Rectangle
        {
            get
            {
                // Grab pixel adjusted rect.
                var pixelRect = this.GetPixelAdjustedRect();

                // Offsets x and y by the anchored position, then adds width and height. Example: a
                // 200×100 rect at (-100,-50) with anchored position (30,0) gives (-70,-50,200,100)
                // as the shader's _Rectangle.
                return new Vector4(
                    pixelRect.x + rectTransform.anchoredPosition.x,
                    pixelRect.y + rectTransform.anchoredPosition.y,
                    pixelRect.width,
                    pixelRect.height
                    );
            }
        }

        /// <summary>
        /// The rectangle is pushed here because it only changes with geometry; the tint colours are
        /// set in UpdateMaterial.
        /// </summary>
        protected override void UpdateGeometry()
        {
            // Call base.
            base.UpdateGeometry();

            // Rectangle.
            this.defaultMaterial.SetVector("_Rectangle", Rectangle);
        }

        protected override void UpdateMaterial()
        {
            // Call base.
            base.UpdateMaterial();

            // Colours.
            this.defaultMaterial.SetColor("_Color", primaryTint);
            this.defaultMaterial.SetColor("_SecondaryColor", secondaryTint);
        }
    }
}
