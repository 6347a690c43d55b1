/*
 * Binds a Slider to a slider data node. Setup goes ahead only when both the slider and the node
 * are assigned. Initialise then connects user changes to the node, pairs the node's value, minimum
 * and maximum with the slider's current ones, and applies the range. Refresh pushes the resolved
 * value onto the slider.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ExtendedSerialisationBehaviour;

namespace Lanvivia.Ui {
    public class UiSliderPopulator : UiPopulator {
        [SerializeField]
        [NullPrefabSerialisation]
        private UiDataStorageNodeSlider sliderData;

        [SerializeField]
        private Slider slider;

        private FloatValue maximumValue;
        private FloatValue minimumValue;

        private FloatValue sliderValue;

        public Slider SliderComponent { get { return slider; } }

        public override UiDataStorageNode Node { get { return sliderData; } }

        protected override bool Setup() {
            if (slider != null && sliderData != null) {
                Initialise();
                return true;
            }
            return false;
        }

        protected void Initialise() {
            // User drags reach the node through OnChanged. When Refresh assigns a different
            // slider.value, Slider also raises onValueChanged, so the node sees those writes too.
            slider.onValueChanged.AddListener(OnChanged);

            sliderValue = new FloatValue(sliderData.value, slider.value);
            maximumValue = new FloatValue(sliderData.maximumValue, slider.maxValue);
            minimumValue = new FloatValue(sliderData.minimumValue, slider.minValue);

            // The range is applied only here, not in Refresh. Later changes to the node's limits
            // therefore do not reach the slider.
            slider.minValue = minimumValue.Value;
            slider.maxValue = maximumValue.Value;
        }

        void OnChanged(float value) {
            sliderData.OnSliderChanged(value);
        }

        public override void Register(UiDataStorageNode node) {
            // Only stores the node. A node of any other type throws InvalidCastException.
            sliderData = (UiDataStorageNodeSlider)node;
        }

        protected override void Refresh() {
            slider.value = sliderValue.Value;
        }
    }
}
