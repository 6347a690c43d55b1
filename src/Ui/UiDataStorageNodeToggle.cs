namespace Lanvivia.Ui
{
    /// <summary>
    /// A toggle's ticked state. A change made on the toggle is written back and announced with a
    /// UiToggleNotification.
    /// </summary>
    public class UiDataStorageNodeToggle : UiDataStorageNode
    {
        public BooleanValue ticked = new BooleanValue();

        public void OnTickedChanged(bool isTicked)
        {
            ticked.Value = isTicked;

            Manager.Trigger(new UiToggleNotification(this, isTicked));
        }
    }
}
