/*
 * Fills a Unity UI Text element from a plain string node value, formatted through the node before
 * display. Observers are off, so it polls every frame.
 */
using Lanvivia.Localisation;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public class UiRawTextPopulator : UiUnityTextPopulatorCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue, UiPopulator.StringValue>
    {
        protected override bool useObservers
        {
            get { return false; }
        }

        /// <summary>
        /// The string is formatted before base.Refresh and set after it, so the formatted text is
        /// the last thing written to the element.
        /// </summary>
        protected override void Refresh()
        {
            var text = textData.FormatText(textValue.Value);

            base.Refresh();

            SetText(text);
        }

        /// <summary>
        /// Watches the colour and text values; Start calls this only when useObservers is true,
        /// which this class turns off.
        /// </summary>
        protected override void RegisterObservers()
        {
            base.RegisterObservers();

            RegisterForObservation(colourValue);
            RegisterForObservation(textValue);
        }

        protected override void UnregisterObservers()
        {
            UnregisterForObservation(colourValue);
            UnregisterForObservation(textValue);

            base.UnregisterObservers();
        }
    }
}
