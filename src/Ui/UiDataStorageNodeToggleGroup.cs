namespace Lanvivia.Ui
{
    /// <summary>
    /// Whether every toggle of the group may be off at once.
    /// </summary>
    public class UiDataStorageNodeToggleGroup : UiDataStorageNode
    {
        public BooleanValue allowSwitchOff = new BooleanValue();
    }
}
