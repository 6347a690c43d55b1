/*
 * Binds a ToggleGroup's allowSwitchOff flag to a toggle-group data node. It initialises only when
 * both the group and the node are assigned, and each Refresh writes the resolved flag to the
 * group.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ExtendedSerialisationBehaviour;

namespace Lanvivia.Ui {
    public class UiToggleGroupPopulator : UiPopulator {
        [SerializeField]
        [NullPrefabSerialisation]
        private UiDataStorageNodeToggleGroup toggleGroupData;

        [SerializeField]
        private ToggleGroup toggleGroup;

        /// <summary>
        /// Assigned only in Initialise, so it is null until Setup succeeds.
        /// </summary>
        public BooleanValue allowSwitchOff;

        public ToggleGroup ToggleGroupComponent { get { return toggleGroup; } }

        public override UiDataStorageNode Node { get { return toggleGroupData; } }

        protected override bool Setup() {
            if (toggleGroup != null && toggleGroupData != null) {
                Initialise();
                return true;
            }
            return false;
        }

        protected void Initialise() {
            // The group's current flag is passed in alongside the node's value.
            allowSwitchOff = new BooleanValue(toggleGroupData.allowSwitchOff, toggleGroup.allowSwitchOff);
        }

        public override void Register(UiDataStorageNode node) {
            // Only stores the node. A node of any other type throws on the cast.
            toggleGroupData = (UiDataStorageNodeToggleGroup)node;
        }

        protected override void Refresh() {
            toggleGroup.allowSwitchOff = allowSwitchOff.Value;
        }
    }
}
