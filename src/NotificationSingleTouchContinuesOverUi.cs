using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <summary> Send while a single touch over UI continues. </summary>
    public class NotificationSingleTouchContinuesOverUi : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationSingleTouchContinuesOverUi(TouchData touchData)
        {
            // Only the touch is carried, with no touched-object info, unlike
            // NotificationSingleTouchContinues.
            ContinuedTouch = touchData;
        }

        #endregion Constructors

        #region Properties (1)

        // Public Properties (1) 

        public TouchData ContinuedTouch { get; private set; }

        #endregion Properties
    }
}
