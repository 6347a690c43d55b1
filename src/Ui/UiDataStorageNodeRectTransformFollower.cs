using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// The screen rectangle a follower eases toward; without one the follower stops.
    /// </summary>
    public class UiDataStorageNodeRectTransformFollower : UiDataStorageNode
    {
        public RectangleValue rectangle = new RectangleValue();

        public bool HasRectangle
        {
            get { return rectangle.Assigned; }
        }

        public Rect Rectangle
        {
            get { return rectangle.Value; }
        }
    }
}
