// A stand-in for the engine's UI graphic, not the engine: its colour and material are kept as set;
// a graphic marked dirty is rebuilt in the canvas's layout pass, filling a mesh of vertices that
// nothing draws.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Vertices hold only a position and a colour, unlike Unity's UIVertex, which also has normal,
    /// tangent and UV channels; AddVert drops its uv0.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;

        public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }

    public class VertexHelper
    {
        internal readonly List<UIVertex> vertices = new List<UIVertex>();
        internal readonly List<int> indices = new List<int>();

        public int currentVertCount
        {
            get { return vertices.Count; }
        }

        public int currentIndexCount
        {
            get { return indices.Count; }
        }

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            vertices.Add(new UIVertex { position = position, color = color });
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            vertices[i] = vertex;
        }
    }

    public class Graphic : MonoBehaviour
    {
        private static Material defaultGraphicMaterial;

        [SerializeField] private Color colorValue = Color.white;
        [SerializeField] private Material materialValue;
        [SerializeField] private bool raycastTargetValue = true;
        internal readonly VertexHelper mesh = new VertexHelper();
        internal bool verticesDirty = true;
        internal bool materialDirty = true;
        internal Rect lastRect;

        public virtual Color color
        {
            get { return colorValue; }
            // Setting the colour marks nothing dirty here, unlike Unity, which marks the vertices
            // dirty when the colour changes.
            set { colorValue = value; }
        }

        /// <summary>
        /// Read-only in this stub, while Unity's raycastTarget can also be set.
        /// </summary>
        public bool raycastTarget
        {
            get { return raycastTargetValue; }
        }

        public virtual Material defaultMaterial
        {
            get
            {
                if (defaultGraphicMaterial == null)
                {
                    defaultGraphicMaterial = new Material { name = "Default UI Material" };
                }
                return defaultGraphicMaterial;
            }
        }

        /// <summary>
        /// The material set on the graphic, else its default material.
        /// </summary>
        public virtual Material material
        {
            get { return materialValue != null ? materialValue : defaultMaterial; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public bool IsActive()
        {
            return isActiveAndEnabled;
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            SetAllDirty();
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetVerticesDirty()
        {
            verticesDirty = true;
        }

        public virtual void SetMaterialDirty()
        {
            materialDirty = true;
        }

        public Rect GetPixelAdjustedRect()
        {
            return rectTransform != null ? rectTransform.rect : new Rect();
        }

        /// <summary>
        /// Runs in the layout pass for a graphic whose rectangle changed or that was marked dirty.
        /// </summary>
        internal void Rebuild()
        {
            Rect rect = GetPixelAdjustedRect();
            if (!rect.Equals(lastRect))
            {
                lastRect = rect;
                verticesDirty = true;
                OnRectTransformDimensionsChange();
            }
            if (verticesDirty)
            {
                verticesDirty = false;
                UpdateGeometry();
            }
            if (materialDirty)
            {
                materialDirty = false;
                UpdateMaterial();
            }
        }

        protected virtual void UpdateGeometry()
        {
            mesh.Clear();
            OnPopulateMesh(mesh);
        }

        protected virtual void UpdateMaterial()
        {
        }

        /// <summary>
        /// Only clears the mesh in this stub, unlike Unity, whose Graphic fills one quad over the
        /// pixel-adjusted rectangle.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        protected virtual void OnTransformParentChanged()
        {
        }

        protected virtual void OnCanvasHierarchyChanged()
        {
        }
    }
}
