/*
 * Drives a SortingGroup's sorting order from a sorting-group data node. Setup goes ahead only when
 * both are assigned. Initialise pairs the node's order with the group's current order, and Refresh
 * writes the resolved order back.
 */
using UnityEngine;
using UnityEngine.Rendering;
using ExtendedSerialisationBehaviour;

namespace Lanvivia.Ui {
    public class UiSortingGroupPopulator : UiPopulator {
        [SerializeField]
        private SortingGroup sortingGroup;

        [SerializeField]
        [NullPrefabSerialisation]
        public UiDataStorageNodeSortingGroup sortingGroupData;

        private IntegerValue sortingOrder;

        public override UiDataStorageNode Node { get { return sortingGroupData; } }

        protected override bool Setup() {
            if (sortingGroup != null && sortingGroupData != null) {
                Initialise();
                return true;
            }
            return false;
        }

        void Initialise() {
            // The group's order at setup time is passed in alongside the node's order.
            sortingOrder = new IntegerValue(sortingGroupData.sortingOrder, sortingGroup.sortingOrder);
        }

        public override void Register(UiDataStorageNode node) {
            // Only stores the node. The cast throws for a node of any other type.
            sortingGroupData = (UiDataStorageNodeSortingGroup)node;
        }

        protected override void Refresh() {
            sortingGroup.sortingOrder = sortingOrder.Value;
        }
    }
}
