namespace Lanvivia.Ui
{
    /// <summary>
    /// A position on the screen with a rotation about the screen's axis, in degrees.
    /// </summary>
    public class UiDataStorageNodeScreenPositionAndRotation : UiDataStorageNodeScreenPosition
    {
        public FloatValue rotation = new FloatValue();
    }
}
