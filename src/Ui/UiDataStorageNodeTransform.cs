namespace Lanvivia.Ui
{
    /// <summary>
    /// A transform's local position, rotation (Euler angles) and scale, and the screen rectangle a
    /// rectangle transform is moved to.
    /// </summary>
    public class UiDataStorageNodeTransform : UiDataStorageNode
    {
        public Vector3Value position = new Vector3Value();
        public Vector3Value rotation = new Vector3Value();
        public Vector3Value scale = new Vector3Value();
        public RectangleValue screenRectangle = new RectangleValue();
    }
}
