/*
 * Notification for a single UI touch that began and lifted, holding only that touch's data and no
 * object-or-UI flag.
 */
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    public class NotificationSingleUiTouchAndLift : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationSingleUiTouchAndLift(TouchData touchData)
        {
            TapTouchData = touchData;
        }

        #endregion Constructors

        #region Properties (1)

        // Public Properties (1) 

        public TouchData TapTouchData { get; private set; }

        #endregion Properties
    }
}
