namespace Lanvivia.Ui
{
    /// <summary>
    /// A label whose text is a localisation key, translated by the manager's converter.
    /// </summary>
    public class UiDataStorageNodeText : UiDataStorageNodeTextCommon<UiDataStorageNode.LocalisationValue>
    {
        public UiDataStorageNodeText()
        {
            text = new LocalisationValue();
        }

        public override void OnInitialise()
        {
            base.OnInitialise();

            text.Initialise(LocalisationConverter);
        }
    }
}
