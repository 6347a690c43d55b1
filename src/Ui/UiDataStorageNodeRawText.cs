namespace Lanvivia.Ui
{
    /// <summary>
    /// A label whose text is shown as it is, without translation.
    /// </summary>
    public class UiDataStorageNodeRawText : UiDataStorageNodeTextCommon<UiDataStorageNode.StringValue>
    {
        public UiDataStorageNodeRawText()
        {
            text = new StringValue();
        }
    }
}
