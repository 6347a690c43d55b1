// A stand-in for the engine's UI toggle group, not the engine: its setting is kept as set.
namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] private bool allowSwitchOffValue;

        public bool allowSwitchOff
        {
            get { return allowSwitchOffValue; }
            set { allowSwitchOffValue = value; }
        }
    }
}
