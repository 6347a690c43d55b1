using Lanvivia.Collections.Generic;

using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <summary> Send while a mulit-touch contiues. </summary>
    public class NotificationMultiTouchContinues : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationMultiTouchContinues(List<TouchData> touches)
        {
            // Stores the list as given. A null argument leaves Touches null.
            Touches = touches;
        }

        #endregion Constructors

        #region Properties (1)

        // Public Properties (1) 

        public List<TouchData> Touches { get; private set; }

        #endregion Properties
    }

    /// <summary> Send when there has not been a touch began or updated for the threshold time.</summary>
    public class NotificationNoTouches : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationNoTouches(float inactivityTimeInSeconds)
        {
            // Stored in seconds as supplied by the sender, with no range check.
            InactivityTimeInSeconds = inactivityTimeInSeconds;
        }

        #endregion Constructors

        #region Properties (1)

        // Public Properties (1) 

        public float InactivityTimeInSeconds { get; private set; }

        #endregion Properties
    }

    /// <summary>
    /// Carries no data; the type alone is the signal.
    /// </summary>
    public class NotificationIsTouchingScreen : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationIsTouchingScreen()
        {
        }

        #endregion Constructors
    }
}
