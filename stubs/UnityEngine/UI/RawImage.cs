// A stand-in for the engine's UI raw image, not the engine: its texture is kept as set; nothing is
// drawn.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        [SerializeField] private Texture textureValue;

        public Texture texture
        {
            get { return textureValue; }
            set { textureValue = value; }
        }
    }
}
