// A stand-in for the engine's UI image, not the engine: its sprite and colour are kept as set;
// nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}
