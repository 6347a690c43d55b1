/*
 * Keeps a transform's position in sync with a node's screen position. Setup seeds the node from
 * the transform when the value is unassigned and writes it back. An observer then applies node
 * changes to the transform. When the rect transform's dimensions change, the current position is
 * written back to the node.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    public class UiScreenPositionPopulator : UiPopulator
    {
        [NullPrefabSerialisation] [SerializeField] private UiDataStorageNodeScreenPosition screenPositionData;

        /// <summary>
        /// Protected, so subclasses can register further observers on it.
        /// </summary>
        protected Vector3Value screenPosition;

        public override UiDataStorageNode Node
        {
            get { return screenPositionData; }
        }

        protected override bool useObservers
        {
            get { return true; }
        }

        public override void Register(UiDataStorageNode node)
        {
            screenPositionData = (UiDataStorageNodeScreenPosition) node;
        }

        protected override bool Setup()
        {
            if (screenPositionData != null && transform != null)
            {
                // An assigned node value wins over the transform's current position.
                var pos = screenPositionData.screenPosition.Assigned
                    ? screenPositionData.screenPosition.Value
                    : transform.position;


                screenPositionData.screenPosition.Value = pos;

                screenPosition = new Vector3Value(screenPositionData.screenPosition, pos);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unity message. If the node reports this write as a change, the observer Refresh sets the
        /// position the transform already has.
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            if (screenPositionData != null)
            {
                screenPositionData.screenPosition.Value = transform.position;
            }
        }

        /// <summary>
        /// Runs on node changes, at Start and on each re-enable, since useObservers is true.
        /// </summary>
        protected override void Refresh()
        {
            transform.position = screenPosition.Value;
        }

        protected override void RegisterObservers()
        {
            base.RegisterObservers();

            RegisterForObservation(screenPosition);
        }

        protected override void UnregisterObservers()
        {
            UnregisterForObservation(screenPosition);

            base.UnregisterObservers();
        }
    }
}
