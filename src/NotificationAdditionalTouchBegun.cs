/*
 * Notification carrying the full touch list when a touch begins while others are down, with a
 * helper that counts how many of those touches are still active.
 */
using Lanvivia.Collections.Generic;
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    public class NotificationAdditionalTouchBegun : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationAdditionalTouchBegun(List<TouchData> currentTouches)
        {
            CurrentTouches = currentTouches;
        }

        #endregion Constructors

        #region Properties (2)

        // Public Properties (2) 

        public List<TouchData> CurrentTouches { get; private set; }

        public int ActiveTouchesCount
        {
            get
            {
                int count = 0;
                // Recounted on each read by walking the whole list; for three touches of which two
                // report IsActive it returns 2, and an empty list gives 0.
                for (int i = 0; i < CurrentTouches.Count; i++)
                {
                    if (CurrentTouches[i].IsActive)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        #endregion Properties
    }
}
