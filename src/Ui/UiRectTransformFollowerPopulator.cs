/*
 * Passes a node's rectangle to a RectTransformFollower each frame. The follower is enabled only
 * while the node has a rectangle.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    public class UiRectTransformFollowerPopulator : UiPopulator
    {
        [NullPrefabSerialisation] [SerializeField] private UiDataStorageNodeRectTransformFollower followerData;
        [SerializeField] private RectTransformFollower follower;

        public override UiDataStorageNode Node
        {
            get { return followerData; }
        }

        public override void Register(UiDataStorageNode node)
        {
            followerData = (UiDataStorageNodeRectTransformFollower) node;
        }

        /// <summary>
        /// Only the node is checked; follower is dereferenced on every Refresh, so it must be
        /// assigned in the inspector.
        /// </summary>
        protected override bool Setup()
        {
            return followerData != null;
        }

        /// <summary>
        /// When HasRectangle turns false, the follower is disabled and keeps its last rectangle
        /// until a new one arrives.
        /// </summary>
        protected override void Refresh()
        {
            if (followerData.HasRectangle)
            {
                follower.enabled = true;

                follower.rectangle = followerData.Rectangle;
            }
            else
            {
                follower.enabled = false;
            }
        }
    }
}
