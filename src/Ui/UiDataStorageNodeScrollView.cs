using System;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A scroll view's settings and vertical position. Setting resetNormalizedPosition returns the
    /// view to its start once; the user starting to scroll raises startedScrollingAction.
    /// </summary>
    public class UiDataStorageNodeScrollView : UiDataStorageNode
    {
        public BooleanValue interactable = new BooleanValue();
        public BooleanValue horizontal = new BooleanValue();
        public BooleanValue vertical = new BooleanValue();
        public FloatValue normalizedVerticalPosition = new FloatValue();

        public bool resetNormalizedPosition;

        public event Action startedScrollingAction;

        public void OnStartedScrolling()
        {
            if (startedScrollingAction != null)
                startedScrollingAction();
        }
    }
}
