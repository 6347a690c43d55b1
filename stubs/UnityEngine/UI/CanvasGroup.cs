// A stand-in for the engine's canvas group, not the engine: its values are kept as set.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float alphaValue = 1f;
        [SerializeField] private bool interactableValue = true;
        [SerializeField] private bool blocksRaycastsValue = true;

        public float alpha
        {
            get { return alphaValue; }
            set { alphaValue = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return interactableValue; }
            set { interactableValue = value; }
        }

        public bool blocksRaycasts
        {
            get { return blocksRaycastsValue; }
            set { blocksRaycastsValue = value; }
        }
    }
}
