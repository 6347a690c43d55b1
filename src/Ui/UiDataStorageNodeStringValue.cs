namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a StringValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeStringValue : UiDataStorageNodeValue<string>
    {
    }
}
