// A stand-in for the engine's canvas group, not the engine: its alpha is kept as set, and a new
// alpha sends OnCanvasGroupChanged to the behaviours on its object and under it that are active.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float alphaValue = 1f;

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
    }
}
