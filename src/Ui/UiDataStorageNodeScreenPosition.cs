namespace Lanvivia.Ui
{
    /// <summary>
    /// A position on the screen, which the populator fills from its transform when unset.
    /// </summary>
    public class UiDataStorageNodeScreenPosition : UiDataStorageNode
    {
        public Vector3Value screenPosition = new Vector3Value();
    }
}
