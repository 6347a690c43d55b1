/*
 * Binds a text node to a TextMeshPro label. Setup needs both a label and a node. Initialise pairs
 * each node property (text, colour, font, style, size) with the label's current setting, and
 * Refresh writes the resolved styling back. A ScaledTextMeshPro label also has its targetFontSize
 * read and written, and in the editor a LanviviaTextMeshPro label gets the node's font as an
 * override.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lanvivia.Ui {
    public abstract class UiTextMeshProPopulatorCommon<TNodeText, TDataValue, TElementValue> : UiTextPopulatorCommon<TNodeText, TDataValue, TElementValue> where TNodeText : UiDataStorageNodeTextCommon<TDataValue> where TDataValue : UiDataStorageNode.IDataValue {
        [SerializeField]
        protected TextMeshProUGUI text;

        protected TextMeshProFontValue fontValue;

        protected EnumerationValue<FontStyles> fontStyle;

        public override UiDataStorageNode Node { get { return textData; } }

        protected void SetText(string newText) {
            string currentText = text.text;

            // Skips the assignment when the text already matches. newText must not be null,
            // because Equals is called on it.
            if (!newText.Equals(currentText)) {
                text.text = newText;
            }
        }

        protected override bool Setup() {
            // The label is checked first, so base.Setup, which calls Initialise, never runs
            // without a label.
            return text != null && base.Setup();
        }

        protected override void Initialise() {
            base.Initialise();

            // TElementValue is only known as a type parameter, so it is built by reflection from
            // the node text and the label's current text. A type with no matching public
            // constructor fails at runtime.
            textValue = (TElementValue)System.Activator.CreateInstance(typeof(TElementValue), textData.text, text.text);

            colourValue = new ColourValue(textData.colour, text.color);
            fontValue = new TextMeshProFontValue(textData.proFont, text.font);
            fontStyle = new EnumerationValue<FontStyles>(textData.proFontStyle, text.fontStyle);

            ScaledTextMeshPro scaledText = text as ScaledTextMeshPro;
            if (scaledText != null) {
                // For a scaled label the base size comes from targetFontSize rather than the size
                // currently shown.
                fontSize = new FloatValue(textData.fontSize, scaledText.targetFontSize);
            } else {
                fontSize = new FloatValue(textData.fontSize, text.fontSize);
            }
        }

        public override void OnEditorRefresh() {
            base.OnEditorRefresh();

            LanviviaTextMeshPro lanviviaText = text as LanviviaTextMeshPro;
            if (lanviviaText != null) {
                // With no node, or no font assigned on the node, the override is set to null.
                if (textData != null && textData.proFont.Assigned) {
                    lanviviaText.overrideFontAsset = textData.proFont.Value;
                } else {
                    lanviviaText.overrideFontAsset = null;
                }
            }
        }

        protected override void Refresh() {
            text.color = colourValue.Value;
            text.font = fontValue.Value;
            text.fontStyle = fontStyle.Value;
            // The size is the node size times the scale, truncated to an int. 24 × 1.5 gives 36,
            // while 25 × 1.1 = 27.5 gives 27.
            text.fontSize = (int)(fontSize.Value * fontScale.Value);

            ScaledTextMeshPro scaledText = text as ScaledTextMeshPro;
            if (scaledText != null) {
                // A scaled label gets the same product as its target, so targetFontSize and
                // fontSize agree.
                scaledText.targetFontSize = (int)(fontSize.Value * fontScale.Value);
            }
        }
    }
}
