// A stand-in for the engine's textures, not the engine: a size and no pixels; a render texture
// stays blank.
namespace UnityEngine
{
    /// <summary>
    /// Art: a blank placeholder when no asset file gives it.
    /// </summary>
    public class Texture : Object
    {
        [SerializeField] private int widthValue;
        [SerializeField] private int heightValue;

        public int width
        {
            get { return widthValue; }
            protected set { widthValue = value; }
        }

        public int height
        {
            get { return heightValue; }
            protected set { heightValue = value; }
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
