using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Base for populators that place their transform from a transform node: local position,
    /// rotation (Euler angles) and scale, each falling back to the transform's own. While an
    /// animator moves the node, the transform's current values become the fallbacks.
    /// </summary>
    public abstract class UiBaseTransformPopulator : UiPopulator
    {
        [NullPrefabSerialisation] [SerializeField] protected UiDataStorageNodeTransform transformData;

        [SerializeField]
        protected bool ignoreMovement;

        private Vector3Value position;
        private Vector3Value rotation;
        private Vector3Value scale;

        public override UiDataStorageNode Node
        {
            get { return transformData; }
        }

        protected abstract Rect CurrentScreenRectangle { get; set; }

        public override void Register(UiDataStorageNode node)
        {
            transformData = (UiDataStorageNodeTransform)node;
        }

        protected override bool Setup()
        {
            if (transformData != null)
            {
                position = new Vector3Value(transformData.position, transform.localPosition);
                rotation = new Vector3Value(transformData.rotation, transform.localRotation.eulerAngles);
                scale = new Vector3Value(transformData.scale, transform.localScale);
                return true;
            }

            return false;
        }

        protected override void OnAnimate()
        {
            position.UpdateDefault(transform.localPosition);
            rotation.UpdateDefault(transform.localRotation.eulerAngles);
            scale.UpdateDefault(transform.localScale);
        }

        protected override void Refresh()
        {
            RefreshTransform();
        }

        protected abstract void RefreshTransform();

        /// <summary>
        /// The position is left alone when movement is ignored or not asked for.
        /// </summary>
        protected void RefreshTransform(bool move)
        {
            if (move && !ignoreMovement)
                transform.localPosition = position.Value;

            transform.localRotation = Quaternion.Euler(rotation.Value);
            transform.localScale = scale.Value;
        }
    }
}
