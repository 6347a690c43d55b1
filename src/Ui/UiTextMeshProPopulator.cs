/*
 * Fills a TextMeshPro label from a text node. The base applies colour, font, style and size. This
 * class then formats the resolved text and writes it unchanged, upper-cased or lower-cased
 * according to the serialized mode.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lanvivia.Ui {
    public class UiTextMeshProPopulator : UiTextMeshProPopulatorCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue, UiPopulator.LocalisationValue> {
        private enum DisplayMode {
            AsIs,
            UpperCase,
            LowerCase
        }

        [SerializeField] private DisplayMode mode = DisplayMode.AsIs;

        protected override bool useObservers { get { return false; } }

        protected override void Refresh() {
            base.Refresh();

            // Case conversion is applied to the formatted result. ToUpper and ToLower use the
            // current culture.
            string text = textData.FormatText(textValue.Value);

            switch (mode) {
                case DisplayMode.AsIs:
                    SetText(text);
                    break;
                case DisplayMode.UpperCase:
                    SetText(text.ToUpper());
                    break;
                case DisplayMode.LowerCase:
                    SetText(text.ToLower());
                    break;
                default:
                    // Only reachable if mode holds a value outside the three declared members.
                    throw new System.InvalidOperationException("Unsupported display mode: " + mode);
            }

        }

        protected override void RegisterObservers() {
            base.RegisterObservers();

            // Colour and text are watched on top of whatever the base registers.
            RegisterForObservation(colourValue);
            RegisterForObservation(textValue);
        }

        protected override void UnregisterObservers() {
            // Removed before the base unregisters, the reverse of the order in RegisterObservers.
            UnregisterForObservation(colourValue);
            UnregisterForObservation(textValue);

            base.UnregisterObservers();
        }
    }

}
