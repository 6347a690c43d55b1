// A stand-in for the engine's UI graphic, not the engine: its colour is kept as set; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField] private Color colorValue = new Color(1f, 1f, 1f, 1f);

        public Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }
    }
}
