// A stand-in for the engine's UI slider, not the engine: the value stays in its range and raises
// onValueChanged when it changes; Host.DragSlider moves it as a user would.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float minValueField;
        [SerializeField] private float maxValueField = 1f;
        [SerializeField] private float valueField;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float minValue
        {
            get { return minValueField; }
            set { minValueField = value; this.value = valueField; }
        }

        public float maxValue
        {
            get { return maxValueField; }
            set { maxValueField = value; this.value = valueField; }
        }

        public float value
        {
            get { return valueField; }
            set
            {
                float clamped = Mathf.Min(Mathf.Max(value, minValueField), maxValueField);
                if (clamped != valueField)
                {
                    valueField = clamped;
                    onValueChanged.Invoke(valueField);
                }
            }
        }
    }
}
