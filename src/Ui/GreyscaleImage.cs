/*
 * A UI image whose default material is a greyscale material loaded once from Resources. Unlike
 * GradientImage, every instance shares that one material without cloning it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public class GreyscaleImage : UnityEngine.UI.Image
    {
        private static Material cachedDefaultMaterial;
    
        public override Material defaultMaterial
        {
            get
            {
                if (cachedDefaultMaterial == null)
                {
                    cachedDefaultMaterial = Resources.Load<Material>("material_ui_defaultgreyscale");
                }

                return cachedDefaultMaterial;
            }
        }
    }
}
