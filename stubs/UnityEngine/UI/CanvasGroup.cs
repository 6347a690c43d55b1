// A stand-in for the engine's canvas group, not the engine: its values are kept as set, and a new
// alpha sends OnCanvasGroupChanged to the behaviours on its object and under it that are active.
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
            set
            {
                alphaValue = Mathf.Clamp01(value);
                foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>())
                {
                    Host.Send(behaviour, "OnCanvasGroupChanged");
                }
            }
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
