/*
 * Instantiates the prefab chosen by a node's prefab value as a child of this object, and replaces
 * the old instance when the chosen prefab changes. Setup builds the PrefabValue with the
 * serialised instance as its default. Refresh runs every frame because observers are off, and
 * compares Value against the last prefab reference it saw.
 */
using Lanvivia.Hierarchy;
using UnityEngine;

namespace Lanvivia.Ui
{
    public class UiPrefabPopulator : UiPopulator
    {
        /// <summary>
        /// Last prefab reference seen by Refresh; it is not serialised, so it starts null and the
        /// first Refresh sees a change whenever Value is non-null.
        /// </summary>
        private GameObject prefabReference;
        [SerializeField] [HideInInspector] private GameObject prefabInstance;

        [NullPrefabSerialisation] [SerializeField]
        public UiDataStorageNodePrefab prefabData;

        public PrefabValue prefab;

        public override UiDataStorageNode Node
        {
            get { return prefabData; }
        }

        protected override bool useObservers
        {
            get { return false; }
        }

        protected override bool Setup()
        {
            if (prefabData != null)
            {
                Initialise();

                return true;
            }

            return false;
        }

        private void Initialise()
        {
            prefab = new PrefabValue(prefabData.prefab, prefabInstance);
        }

        public override void Register(UiDataStorageNode node)
        {
            prefabData = (UiDataStorageNodePrefab) node;
        }

        /// <summary>
        /// The instance is rebuilt only when the reference differs from the last one; a null value
        /// just destroys the current instance. SetParent with false keeps the prefab's local layout
        /// instead of its world position.
        /// </summary>
        protected override void Refresh()
        {
            if (prefab.Value != prefabReference)
            {
                prefabReference = prefab.Value;

                if (prefabInstance != null)
                    HierarchyHelper.Destroy(prefabInstance);

                if (prefabReference != null)
                {
                    prefabInstance = Instantiate(prefabReference);
                    prefabInstance.transform.SetParent(transform, false);
                }
            }
        }

        /// <summary>
        /// Called by Start only when useObservers is true, which this class sets false.
        /// </summary>
        protected override void RegisterObservers()
        {
            base.RegisterObservers();

            RegisterForObservation(prefab);
        }

        protected override void UnregisterObservers()
        {
            UnregisterForObservation(prefab);

            base.UnregisterObservers();
        }
    }
}
