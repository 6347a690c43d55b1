/*
 * Holds the styling values shared by the text populators, and in its generic form the node
 * binding. Setup initialises only when a text node is assigned, Register swaps in a node, and
 * Initialise creates the font scale that subclasses multiply into the font size.
 */
using UnityEngine;
using ExtendedSerialisationBehaviour;

namespace Lanvivia.Ui {
    public abstract class UiTextPopulatorCommon : UiPopulator {
        protected ColourValue colourValue;
        protected FloatValue fontSize;
        protected FloatValue fontScale;
    }

    public abstract class UiTextPopulatorCommon<TNodeText, TDataValue, TElementValue> : UiTextPopulatorCommon where TNodeText : UiDataStorageNodeTextCommon<TDataValue> where TDataValue : UiDataStorageNode.IDataValue {
        [SerializeField]
        [NullPrefabSerialisation]
        protected TNodeText textData;

        protected TElementValue textValue;

        public override UiDataStorageNode Node { get { return textData; } }

        protected override bool Setup() {
            if (textData != null) {
                Initialise();
                return true;
            }
            return false;
        }

        protected virtual void Initialise() {
            // The second argument is 1.0, so without a scale from the node the size is unchanged:
            // 20 × 1.0 = 20.
            fontScale = new FloatValue(textData.fontScale, 1.0f);
        }

        public override void Register(UiDataStorageNode node) {
            // The cast throws for a node that is not a TNodeText.
            textData = (TNodeText)node;
        }
    }
}
