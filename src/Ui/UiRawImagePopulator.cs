/*
 * Sets a RawImage's texture from a node's texture value. Until the node value is assigned, it uses
 * the texture the RawImage had at Setup. Setup fails unless both the image and the node are set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public class UiRawImagePopulator : UiPopulator
    {
        [SerializeField] private RawImage rawImage;
        [SerializeField] [NullPrefabSerialisation] private UiDataStorageNodeRawImage imageData;

        public TextureValue texture;

        public override UiDataStorageNode Node
        {
            get { return imageData; }
        }

        protected override bool Setup()
        {
            if (rawImage != null && imageData != null)
            {
                Initialise();

                return true;
            }

            return false;
        }

        private void Initialise()
        {
            texture = new TextureValue(imageData.texture, rawImage.texture);
        }

        public override void Register(UiDataStorageNode node)
        {
            imageData = (UiDataStorageNodeRawImage) node;
        }

        /// <summary>
        /// Runs every frame and assigns even when nothing changed, so the wrapped value overwrites
        /// any other write to the image's texture.
        /// </summary>
        protected override void Refresh()
        {
            rawImage.texture = texture.Value;
        }
    }
}
