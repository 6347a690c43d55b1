namespace Lanvivia.Ui
{
    /// <summary>
    /// The texture a raw image populator shows.
    /// </summary>
    public class UiDataStorageNodeRawImage : UiDataStorageNode
    {
        public TextureValue texture = new TextureValue();
    }
}
