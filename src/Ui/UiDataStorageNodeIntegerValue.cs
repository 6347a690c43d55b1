namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that an IntegerValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeIntegerValue : UiDataStorageNodeValue<int>
    {
    }
}
