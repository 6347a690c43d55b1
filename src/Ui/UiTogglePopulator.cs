/*
 * Binds a Toggle to a toggle data node and an optional object shown while the toggle is on.
 * Initialise pairs the node's ticked value with the toggle's state. User changes flow back to the
 * node through OnChanged, and Refresh sets isOn from the resolved value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ExtendedSerialisationBehaviour;

namespace Lanvivia.Ui {
    public class UiTogglePopulator : UiPopulator {
        [SerializeField]
        [NullPrefabSerialisation]
        private UiDataStorageNodeToggle toggleData;

        [NullPrefabSerialisation]
        [SerializeField]
        private GameObject toggleOnGameObject;

        [SerializeField]
        private Toggle toggle;

        public BooleanValue ticked;

        public Toggle ToggleComponent { get { return toggle; } }

        public override UiDataStorageNode Node { get { return toggleData; } }

        protected override bool Setup() {
            if (toggle != null && toggleData != null) {
                Initialise();
                return true;
            }
            return false;
        }

        protected void Initialise() {
            // Toggle raises onValueChanged whenever isOn actually changes, so writes from Refresh
            // also run OnChanged and update both the on object and the node.
            toggle.onValueChanged.AddListener(OnChanged);

            ticked = new BooleanValue(toggleData.ticked, toggle.isOn);

            if (toggleOnGameObject != null) {
                // Matches the on object to the starting state, since OnChanged only fires on later
                // changes.
                toggleOnGameObject.SetActive(ticked.Value);
            }
        }

        void OnChanged(bool value) {
            if (toggleOnGameObject != null) {
                toggleOnGameObject.SetActive(value);
            }
            // The on object is updated before the node is told about the change.
            toggleData.OnTickedChanged(value);
        }

        public override void Register(UiDataStorageNode node) {
            toggleData = (UiDataStorageNodeToggle)node;
        }

        protected override void Refresh() {
            toggle.isOn = ticked.Value;
        }
    }
}
