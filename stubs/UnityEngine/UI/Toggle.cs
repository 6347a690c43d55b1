// A stand-in for the engine's UI toggle, not the engine: isOn raises onValueChanged when it
// changes; Host.ClickToggle flips it as a user would.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool isOnValue;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                if (value != isOnValue)
                {
                    isOnValue = value;
                    onValueChanged.Invoke(isOnValue);
                }
            }
        }
    }
}
