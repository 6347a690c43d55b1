using Lanvivia.Localisation;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a LocalisationValue reads from; its key is translated once initialised.
    /// </summary>
    public class UiDataStorageNodeLocalisationValue : UiDataStorageNodeValue<LocalisationString>
    {
        public void Initialise(ILocalisationConverter localisationConverter)
        {
            if (value != null)
                value.Initialise(localisationConverter);
        }
    }
}
