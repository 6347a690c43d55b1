namespace Lanvivia.Ui
{
    /// <summary>
    /// The prefab that a prefab populator keeps one instance of under its object.
    /// </summary>
    public class UiDataStorageNodePrefab : UiDataStorageNode
    {
        public PrefabValue prefab = new PrefabValue();
    }
}
