namespace Lanvivia.Ui
{
    /// <summary>
    /// A progress from 0 to 1 shown by a progress populator.
    /// </summary>
    public class UiDataStorageNodeProgress : UiDataStorageNode
    {
        public FloatValue progressValue = new FloatValue();

        public float Progress
        {
            get { return progressValue.Value; }
        }
    }
}
