/*
 * Abstract base for meta data nodes; the storage identifier of each is its concrete runtime type
 * name.
 */
namespace Lanvivia.DataManagement
{
    public abstract class MetaDataStorageNode : DataStorageNode
    {
        protected MetaDataStorageNode()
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
