/*
 * Shows a selector's current state on a Unity Text label. When there is no state, it restores the
 * text and colour the label had when it was initialised.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui {
    public abstract class UiUnitySelectorPopulatorTextCommon<TNodeText, TDataValue> : UiSelectorPopulatorTextCommon<TNodeText, TDataValue> where TNodeText : UiDataStorageNodeTextCommon<TDataValue> where TDataValue : UiDataStorageNode.IDataValue {
        [SerializeField]
        protected UnityEngine.UI.Text text;

        protected override void Initialise() {
            // Captured before the base initialises.
            defaultText = text.text;
            defaultColour = text.color;

            base.Initialise();
        }

        protected override void Refresh(State textState) {
            // A null state puts back the defaults captured in Initialise.
            if (textState != null) {
                text.color = textState.colourValue.Value;
                // The state's own node formats its text value before it is shown.
                text.text = textState.textData.FormatText(textState.TextValue);
            } else {
                text.color = defaultColour;
                text.text = defaultText;
            }
        }
    }
}
