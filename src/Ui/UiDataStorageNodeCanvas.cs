namespace Lanvivia.Ui
{
    /// <summary>
    /// Whether its populator's canvas is switched off.
    /// </summary>
    public class UiDataStorageNodeCanvas : UiDataStorageNode
    {
        public BooleanValue disabled = new BooleanValue();
    }
}
