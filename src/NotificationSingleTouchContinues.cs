/*
 * Notification sent while a single touch continues, pairing the touch data with the touched-object
 * info from TouchManager.
 */
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <summary> Send while a single touch continues. </summary>
    public class NotificationSingleTouchContinues : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationSingleTouchContinues(TouchData touchData, TouchManager.TouchedObjectsInfo touchedObjectsInfo)
        {
            ContinuedTouch = touchData;
            TouchedObjectsInfo = touchedObjectsInfo;
        }

        #endregion Constructors

        #region Properties (1)

        // Public Properties (1) 

        public TouchData ContinuedTouch { get; private set; }

        /// <summary>
        /// Private setter, so the constructor is the only place this is assigned and listeners read
        /// it as given.
        /// </summary>
        public TouchManager.TouchedObjectsInfo TouchedObjectsInfo { get; private set; }

        #endregion Properties
    }
}
