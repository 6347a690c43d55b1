using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A node holding one value, which DataValue fields read when their own value is unset.
    /// </summary>
    public abstract class UiDataStorageNodeValue<TValue> : UiDataStorageNode
    {
        [SerializeField]
        protected TValue value;
        [SerializeField]
        private bool valueSet;

        public bool Assigned
        {
            get { return valueSet; }
        }

        public TValue AssignedValue
        {
            get { return value; }
        }
    }
}
