/*
 * Relays pressed-down and pressed-up signals to separate event lists. OnPressedDown and
 * OnPressedUp invoke whichever handlers are subscribed and do nothing when none are; the Clear
 * methods drop the handlers of one list or both.
 */
using System;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Similar to a button but detects both the pressed down and pressed up events
    /// </summary>
    public class UiDataStorageNodeAntiButton : UiDataStorageNode
    {
        public event Action pressedDownAction;
        public event Action pressedUpAction;

        public void ClearPressedDownActionList()
        {
            pressedDownAction = null;
        }

        public void ClearPressedUpActionList()
        {
            pressedUpAction = null;
        }

        public void ClearAllActions()
        {
            ClearPressedDownActionList();
            ClearPressedUpActionList();
        }

        /// <summary>
        /// Virtual; an override skips the subscribed handlers unless it calls the base.
        /// </summary>
        public virtual void OnPressedDown()
        {
            if (pressedDownAction != null)
                pressedDownAction();
        }

        public virtual void OnPressedUp()
        {
            if (pressedUpAction != null)
                pressedUpAction();
        }
    }
}
