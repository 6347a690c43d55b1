/*
 * Keeps a transform's position and z rotation in sync with two node values. Setup seeds each node
 * value from the transform when it is unassigned and writes both back. Observers then apply node
 * changes to the transform. When the rect transform's dimensions change, the current position is
 * written back to the node.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    public class UiScreenPositionAndRotationPopulator : UiPopulator
    {
        [NullPrefabSerialisation] [SerializeField] private UiDataStorageNodeScreenPositionAndRotation screenPositionAndRotationData;

        private Vector3Value screenPosition;
        private FloatValue rotation;

        public override UiDataStorageNode Node
        {
            get { return screenPositionAndRotationData; }
        }

        protected override bool useObservers
        {
            get { return true; }
        }

        public override void Register(UiDataStorageNode node)
        {
            screenPositionAndRotationData = (UiDataStorageNodeScreenPositionAndRotation) node;
        }

        protected override bool Setup()
        {
            // transform is compared with null as well as the node; Setup fails if either check
            // fails.
            if (screenPositionAndRotationData != null && transform != null)
            {
                // An assigned node value wins over the transform. Example: with rotation
                // unassigned and the transform at z 30 degrees, 30 is stored.
                var pos = screenPositionAndRotationData.screenPosition.Assigned
                    ? screenPositionAndRotationData.screenPosition.Value
                    : transform.position;

                var rot = screenPositionAndRotationData.rotation.Assigned
                    ? screenPositionAndRotationData.rotation.Value
                    : transform.rotation.eulerAngles.z;


                // After the write-back, the node holds the same values the wrappers below receive
                // as defaults.
                screenPositionAndRotationData.screenPosition.Value = pos;
                screenPositionAndRotationData.rotation.Value = rot;

                screenPosition = new Vector3Value(screenPositionAndRotationData.screenPosition, pos);
                rotation = new FloatValue(screenPositionAndRotationData.rotation, rot);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unity message. Only the position is written back, not the rotation; if the node reports
        /// the write as a change, the observer Refresh sets the position the transform already has.
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            if (screenPositionAndRotationData != null)
            {
                screenPositionAndRotationData.screenPosition.Value = transform.position;
            }
        }

        /// <summary>
        /// Rotation is applied about z only; x and y rotation are reset to zero.
        /// </summary>
        protected override void Refresh()
        {
            transform.SetPositionAndRotation(screenPosition.Value, Quaternion.Euler(0, 0, rotation.Value));
        }

        protected override void RegisterObservers()
        {
            base.RegisterObservers();

            RegisterForObservation(screenPosition);
            RegisterForObservation(rotation);
        }

        protected override void UnregisterObservers()
        {
            UnregisterForObservation(screenPosition);
            UnregisterForObservation(rotation);

            base.UnregisterObservers();
        }
    }
}
