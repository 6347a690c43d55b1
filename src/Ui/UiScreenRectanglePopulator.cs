/*
 * Publishes this element's screen rectangle into a node, the reverse of the other populators.
 * Observers are on, but none are registered, so Refresh runs only at Start and on each re-enable.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    public class UiScreenRectanglePopulator : UiPopulator
    {
        [NullPrefabSerialisation] [SerializeField] private UiDataStorageNodeScreenRectangle screenRectangleData;
        [SerializeField] private Canvas canvas;

        public override UiDataStorageNode Node
        {
            get { return screenRectangleData; }
        }

        protected override bool useObservers
        {
            get { return true; }
        }

        public override void Register(UiDataStorageNode node)
        {
            screenRectangleData = (UiDataStorageNodeScreenRectangle) node;
        }

        protected override bool Setup()
        {
            return screenRectangleData != null && transform != null;
        }

        /// <summary>
        /// The transform is cast to RectTransform; the assigned canvas is passed to
        /// GetScreenRectangle to compute the rectangle.
        /// </summary>
        protected override void Refresh()
        {
            screenRectangleData.screenRectangle.Value = (transform as RectTransform).GetScreenRectangle(canvas);
        }
    }
}
