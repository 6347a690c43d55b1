// A stand-in for the engine's UI components, not the engine: their values are kept as set; layout
// groups take part in the canvas's layout pass but place no children themselves; no interface is
// drawn.
namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();

        void CalculateLayoutInputVertical();
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();

        void SetLayoutVertical();
    }

    public class LayoutElement : Behaviour, ILayoutElement
    {
        [SerializeField] private float minWidthValue = -1f;
        [SerializeField] private float minHeightValue = -1f;
        [SerializeField] private float preferredWidthValue = -1f;
        [SerializeField] private float preferredHeightValue = -1f;

        public virtual float minWidth
        {
            get { return minWidthValue; }
            set { minWidthValue = value; }
        }

        public virtual float minHeight
        {
            get { return minHeightValue; }
            set { minHeightValue = value; }
        }

        public virtual float preferredWidth
        {
            get { return preferredWidthValue; }
            set { preferredWidthValue = value; }
        }

        public virtual float preferredHeight
        {
            get { return preferredHeightValue; }
            set { preferredHeightValue = value; }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }
    }

    public abstract class LayoutGroup : MonoBehaviour, ILayoutElement, ILayoutController
    {
        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        /// <summary>
        /// Unity's layout groups size and place their children in SetLayoutHorizontal and
        /// SetLayoutVertical. These bodies are empty, so here children keep the positions they
        /// already have.
        /// </summary>
        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float spacingValue;

        public float spacing
        {
            get { return spacingValue; }
            set { spacingValue = value; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 cellSizeValue = new Vector2(100f, 100f);
        [SerializeField] private Vector2 spacingValue;

        public Vector2 cellSize
        {
            get { return cellSizeValue; }
            set { cellSizeValue = value; }
        }

        public Vector2 spacing
        {
            get { return spacingValue; }
            set { spacingValue = value; }
        }
    }

    public class Button : Behaviour
    {
        [SerializeField] private bool interactableValue = true;

        /// <summary>
        /// Only stored here. In Unity a button that is not interactable ignores clicks, but nothing
        /// in this stub checks the flag before onClick runs.
        /// </summary>
        public bool interactable
        {
            get { return interactableValue; }
            set { interactableValue = value; }
        }

        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        /// <summary>
        /// Invoked as a user's click would.
        /// </summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Art: a blank placeholder when no asset file gives it.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class MissingReferenceException : System.Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public class UnassignedReferenceException : System.Exception
    {
        public UnassignedReferenceException(string message) : base(message)
        {
        }
    }
}
