/*
 * Two notifications for the start of a first touch. One carries the new touch plus the
 * touched-object info; the other is for a touch that began over UI.
 */
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    public class NotificationFirstTouchBegun : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationFirstTouchBegun(TouchData newTouch, TouchManager.TouchedObjectsInfo touchedObjectsInfo)
        {
            NewTouch = newTouch;
            TouchedObjectsInfo = touchedObjectsInfo;
        }

        #endregion Constructors

        #region Properties (2)

        // Public Properties (2) 

        public TouchData NewTouch { get; private set; }

        /// <summary>
        /// Private setter, so the value passed to the constructor is the only one this notification
        /// ever exposes.
        /// </summary>
        public TouchManager.TouchedObjectsInfo TouchedObjectsInfo { get; private set; }

        #endregion Properties
    }

    /// <summary>
    /// Holds no touched-object info, so listeners for a touch over UI receive only the touch data.
    /// </summary>
    public class NotificationFirstTouchBegunOverUi : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationFirstTouchBegunOverUi(TouchData newTouch)
        {
            NewTouchOverUi = newTouch;
        }

        #endregion Constructors

        #region Properties (1)

        // Public Properties (1) 

        public TouchData NewTouchOverUi { get; private set; }

        #endregion Properties
    }
}
