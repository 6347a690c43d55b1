namespace Lanvivia.Ui
{
    /// <summary>
    /// The sprite, colour and material an image selector state shows.
    /// </summary>
    public class UiDataStorageNodeImage : UiDataStorageNode
    {
        public SpriteValue sprite = new SpriteValue();
        public ColourValue colour = new ColourValue();
        public MaterialValue material = new MaterialValue();
    }
}
