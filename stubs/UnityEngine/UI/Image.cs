// A stand-in for the engine's UI image, not the engine: its sprite and fill are kept as set; its
// mesh is one quad over its rectangle.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        [SerializeField] private Sprite spriteValue;
        [SerializeField] private float fillAmountValue = 1f;
        [SerializeField] private Type typeValue;

        public Sprite sprite
        {
            get { return spriteValue; }
            set { spriteValue = value; }
        }

        public Sprite overrideSprite { get; set; }

        public Type type
        {
            get { return typeValue; }
            set { typeValue = value; }
        }

        public float fillAmount
        {
            get { return fillAmountValue; }
            set { fillAmountValue = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Bottom left, top left, top right, bottom right, in two triangles.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            Rect r = GetPixelAdjustedRect();
            toFill.Clear();
            toFill.AddVert(new Vector3(r.xMin, r.yMin, 0f), color, new Vector2(0f, 0f));
            toFill.AddVert(new Vector3(r.xMin, r.yMax, 0f), color, new Vector2(0f, 1f));
            toFill.AddVert(new Vector3(r.xMax, r.yMax, 0f), color, new Vector2(1f, 1f));
            toFill.AddVert(new Vector3(r.xMax, r.yMin, 0f), color, new Vector2(1f, 0f));
            toFill.AddTriangle(0, 1, 2);
            toFill.AddTriangle(2, 3, 0);
        }
    }
}
