// A stand-in for the engine's UI components, not the engine: their values are kept as set; no
// interface is drawn.
namespace UnityEngine.UI
{
    public class LayoutElement : Behaviour
    {
        [SerializeField] private float preferredWidthValue;
        [SerializeField] private float preferredHeightValue;

        public float preferredWidth
        {
            get { return preferredWidthValue; }
            set { preferredWidthValue = value; }
        }

        public float preferredHeight
        {
            get { return preferredHeightValue; }
            set { preferredHeightValue = value; }
        }
    }

    public class Button : Behaviour
    {
        [SerializeField] private bool interactableValue = true;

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

    public class UnassignedReferenceException : System.Exception
    {
        public UnassignedReferenceException(string message) : base(message)
        {
        }
    }
}
