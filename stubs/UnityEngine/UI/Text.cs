// A stand-in for the engine's UI text, not the engine: its text and colour are kept as set; nothing
// is drawn.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text { get; set; }
    }
}
