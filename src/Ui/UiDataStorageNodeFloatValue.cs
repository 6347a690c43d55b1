namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a FloatValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeFloatValue : UiDataStorageNodeValue<float>
    {
    }
}
