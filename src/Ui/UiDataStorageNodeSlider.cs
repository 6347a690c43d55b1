using System;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A slider's range and value. A change made on the slider is written back and raises
    /// sliderChangedAction.
    /// </summary>
    public class UiDataStorageNodeSlider : UiDataStorageNode
    {
        public FloatValue value = new FloatValue();
        public FloatValue minimumValue = new FloatValue();
        public FloatValue maximumValue = new FloatValue();

        public event Action<float> sliderChangedAction;

        public void OnSliderChanged(float sliderValue)
        {
            value.Value = sliderValue;

            if (sliderChangedAction != null)
                sliderChangedAction(sliderValue);
        }
    }
}
