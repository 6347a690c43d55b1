namespace Lanvivia.Ui
{
    /// <summary>
    /// The sorting order its populator's group draws at.
    /// </summary>
    public class UiDataStorageNodeSortingGroup : UiDataStorageNode
    {
        public IntegerValue sortingOrder = new IntegerValue();
    }
}
