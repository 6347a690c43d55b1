using System;
using Lanvivia.Collections.Generic;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A paged scroll view: whether it can be dragged, the page to show, the page each view (by id)
    /// shows, and drags past its ends.
    /// </summary>
    public class UiDataStorageNodeScrollViewPageSnap : UiDataStorageNode
    {
        public BooleanValue interactable = new BooleanValue();
        public IntegerValue targetPage = new IntegerValue();

        private readonly Dictionary<string, int> activePageById = new Dictionary<string, int>();

        public event Action<string, Vector2, bool> draggedOverLimitAction;

        public int GetActivePage(string id)
        {
            return activePageById[id];
        }

        public void RegisterInstance(string id, int activePage)
        {
            activePageById[id] = activePage;
        }

        public void DraggedOverLimit(string id, Vector2 limit, bool held)
        {
            if (draggedOverLimitAction != null)
                draggedOverLimitAction(id, limit, held);
        }
    }
}
