/*
 * Binds a text node to a Unity Text label. Setup needs both a label and a node. Initialise pairs
 * text, colour, font, style and size with the label's current settings, and Refresh writes the
 * resolved styling back; subclasses write the text through SetText. A ScaledText label also has
 * its targetFontSize read and written.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui {
    
    public abstract class UiUnityTextPopulatorCommon<TNodeText, TDataValue, TElementValue> : UiTextPopulatorCommon<TNodeText, TDataValue, TElementValue> where TNodeText : UiDataStorageNodeTextCommon<TDataValue> where TDataValue : UiDataStorageNode.IDataValue {
        [SerializeField]
        protected Text text;

        protected FontValue fontValue;

        protected EnumerationValue<FontStyle> fontStyle;

        protected void SetText(string newText) {
            string currentText = text.text;

            // Skips the write when the text already matches. newText must not be null, because
            // Equals is called on it.
            if (!newText.Equals(currentText)) {
                TextElement element = text as TextElement;
                if (element == null) {
                    text.text = newText;
                } else {
                    element.text = newText;
                }
            }
        }

        protected override bool Setup() {
            // The label is checked first, so Initialise, run from base.Setup, always has a label.
            return text != null && base.Setup();
        }

        protected override void Initialise() {
            base.Initialise();

            // TElementValue is only known as a type parameter, so it is built by reflection from
            // the node text and the label text. A type with no matching public constructor fails
            // at runtime.
            textValue = (TElementValue)System.Activator.CreateInstance(typeof(TElementValue), textData.text, text.text);

            colourValue = new ColourValue(textData.colour, text.color);
            fontValue = new FontValue(textData.font, text.font);
            fontStyle = new EnumerationValue<FontStyle>(textData.fontStyle, text.fontStyle);

            ScaledText scaledText = text as ScaledText;
            if (scaledText != null) {
                // A scaled label supplies its targetFontSize as the base size instead of the size
                // currently shown.
                fontSize = new FloatValue(textData.fontSize, scaledText.targetFontSize);
            } else {
                fontSize = new FloatValue(textData.fontSize, text.fontSize);
            }
        }

        protected override void Refresh() {
            text.font = fontValue.Value;
            text.fontStyle = fontStyle.Value;
            text.color = colourValue.Value;
            // The product is truncated to an int. 14 × 1.25 = 17.5 gives a size of 17.
            text.fontSize = (int)(fontSize.Value * fontScale.Value);

            ScaledText scaledText = text as ScaledText;
            if (scaledText != null) {
                // The same product becomes the target size, so the two sizes stay equal.
                scaledText.targetFontSize = (int)(fontSize.Value * fontScale.Value);
            }
        }
    }
}
