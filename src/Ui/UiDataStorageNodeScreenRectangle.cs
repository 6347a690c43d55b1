namespace Lanvivia.Ui
{
    /// <summary>
    /// The screen rectangle its populator's object covers.
    /// </summary>
    public class UiDataStorageNodeScreenRectangle : UiDataStorageNode
    {
        public RectangleValue screenRectangle = new RectangleValue();
    }
}
