namespace Lanvivia.DataManagement
{
    /// <summary>
    /// Base for application data records. The concrete type name serves as the storage identifier.
    /// </summary>
    public abstract class ApplicationDataStorageNode : DataStorageNode
    {
        protected ApplicationDataStorageNode()
        {
        }

        public override string StorageIdentifier
        {
            get
            {
                return GetType().Name;
            }
        }
    }
}
