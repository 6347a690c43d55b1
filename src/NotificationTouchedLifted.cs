/*
 * Notification sent when a touch lifts, carrying the touches that remain and helpers that query
 * them by phase, finger id and active state.
 */
using Lanvivia.Collections.Generic;
using UnityEngine;

using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <summary> Send while touch lifts. </summary>
    public class NotificationTouchedLifted : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationTouchedLifted(List<TouchData> remainingTouches)
        {
            RemainingTouches = remainingTouches;
        }

        #endregion Constructors

        #region Properties (3)

        // Public Properties (3) 

        public List<TouchData> RemainingTouches { get; private set; }

        public bool NoTouchesRemain
        {
            get
            {
                // True only when every remaining touch is Ended or Canceled, and also true for an
                // empty list; a single Moved or Stationary touch makes it false.
                for (int i = 0; i < RemainingTouches.Count; i++)
                {
                    if (RemainingTouches[i].Phase != TouchPhase.Ended && RemainingTouches[i].Phase != TouchPhase.Canceled)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool WasFingerIdLifted(int fingerId)
        {
            for (int i = 0; i < RemainingTouches.Count; i++)
            {
                // Matches on both finger id and !IsActive, so an id that is absent, or present
                // only on active touches, returns false.
                if (RemainingTouches[i].FingerId == fingerId && !RemainingTouches[i].IsActive)
                {
                    return true;
                }
            }
            return false;
        }

        public int RemainingActiveTouchesCount
        {
            get
            {
                int count = 0;
                // Counts by IsActive, not by phase as NoTouchesRemain does, so the two answers
                // follow different fields of TouchData.
                for (int i = 0; i < RemainingTouches.Count; i++)
                {
                    if (RemainingTouches[i].IsActive)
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
