using System;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A paged scroll view: whether it can be dragged, the page to show, and drags past its ends.
    /// </summary>
    public class UiDataStorageNodeScrollViewPageSnap : UiDataStorageNode
    {
        public BooleanValue interactable = new BooleanValue();
        public IntegerValue targetPage = new IntegerValue();

        public event Action<string, Vector2, bool> draggedOverLimitAction;

        public void RegisterInstance(string id, int activePage)
        {
        }

        public void DraggedOverLimit(string id, Vector2 limit, bool held)
        {
            if (draggedOverLimitAction != null)
                draggedOverLimitAction(id, limit, held);
        }
    }
}
