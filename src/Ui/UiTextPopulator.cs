/*
 * Fills a Unity Text label from a text node. The base writes font, style, colour and size. This
 * class then formats the resolved text and writes it unchanged, upper-cased or lower-cased
 * according to the serialized mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui {
    public class UiTextPopulator :UiUnityTextPopulatorCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue, UiPopulator.LocalisationValue> {
        private enum DisplayMode {
            AsIs,
            UpperCase,
            LowerCase
        }

        [SerializeField] private DisplayMode mode = DisplayMode.AsIs;

        protected override bool useObservers { get { return false; } }

        protected override void Refresh() {
            base.Refresh();

            // Formatting runs before case conversion. ToUpper and ToLower use the current culture.
            string asText = textData.FormatText(textValue.Value);

            switch (mode) {
                case DisplayMode.AsIs:
                    // SetText leaves the label alone when the text is already the same.
                    SetText(asText);
                    break;
                case DisplayMode.UpperCase:
                    SetText(asText.ToUpper());
                    break;
                case DisplayMode.LowerCase:
                    SetText(asText.ToLower());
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
            // Removed before the base unregisters, mirroring RegisterObservers.
            UnregisterForObservation(colourValue);
            UnregisterForObservation(textValue);

            base.UnregisterObservers();
        }
    }
}
