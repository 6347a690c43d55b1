using Lanvivia.DataManagement;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A panel's data: its UI nodes, and the manager that set them up.
    /// </summary>
    public class UiDataStorageAsset : DataStorageAsset
    {
        [UnityEngine.SerializeField]
        private bool allowPrefabReferences;

        public bool AllowPrefabReferences
        {
            get { return allowPrefabReferences; }
        }

        public UiManager Manager { get; set; }
    }
}
