using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <summary> Send when a rotate gesture is detected. </summary>
    public class NotificationInputRotate : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationInputRotate(InputRotateData currentRotateData)
        {
            RotateData = currentRotateData;
        }

        #endregion Constructors

        #region Fields (1)

        /// <summary>
        /// Readonly, so it is set once by the constructor.
        /// </summary>
        public readonly InputRotateData RotateData;

        #endregion Fields
    }

    /// <summary> Send when a swipe gesture is detected. </summary>
    public class NotificationInputSwipe : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationInputSwipe(InputSwipeData swipe)
        {
            // Exposed as a property with a private setter, unlike the readonly fields of the other
            // input notifications. Either way it is fixed after construction from outside the
            // class.
            SwipeData = swipe;
        }

        #endregion Constructors

        #region Properties (1)

        // Public Properties (1) 

        public InputSwipeData SwipeData { get; private set; }

        #endregion Properties
    }

    /// <summary> Send when the device is tilted. </summary>
    public class NotificationInputTilt : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationInputTilt(InputTiltData currentTiltData)
        {
            TiltData = currentTiltData;
        }

        #endregion Constructors

        #region Fields (1)

        /// <summary>
        /// Readonly, so it is set once by the constructor.
        /// </summary>
        public readonly InputTiltData TiltData;

        #endregion Fields
    }

    /// <summary> Send when a zoom gesture is detected. </summary>
    public class NotificationInputZoom : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationInputZoom(InputZoomData inputZoomData)
        {
            ZoomData = inputZoomData;
        }

        #endregion Constructors

        #region Fields (1)

        /// <summary>
        /// Readonly, so it is set once by the constructor.
        /// </summary>
        public readonly InputZoomData ZoomData;

        #endregion Fields
    }
}
