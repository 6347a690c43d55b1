/*
 * Notification for a single touch that began and lifted, carrying that touch's data and a flag
 * saying whether an object or UI element was touched.
 */
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    public class NotificationSingleTouchAndLift : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationSingleTouchAndLift(TouchData touchData, bool touchedObjectOrUi)
        {
            TapTouchData = touchData;
            TouchedObjectOrUi = touchedObjectOrUi;
        }

        #endregion Constructors

        #region Properties (2)

        // Public Properties (2) 

        public TouchData TapTouchData { get; private set; }

        public bool TouchedObjectOrUi { get; private set; }

        #endregion Properties
    }
}
