using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <summary>
    /// One notification type covers both edges of a pressure touch. PressureMode tells them apart.
    /// </summary>
    public class NotificationSinglePressureTouch : BaseNotification
    {
        #region Constructors (1)

        // Public Constructors (1) 

        public NotificationSinglePressureTouch(TouchData pressureTouchData, Mode mode, bool wasObjectOrUiTouched, float pressureThreshold)
        {
            TouchData = pressureTouchData;
            PressureMode = mode;
            TouchedObjectOrUi = wasObjectOrUiTouched;
            // The threshold comes from the sender and is not checked against the touch data here.
            Threshold = pressureThreshold;
        }

        #endregion Constructors

        #region Properties (4)

        /// <summary> Gets the mode of the Pressure Touch notification </summary>
        public Mode PressureMode { get; private set; }
        /// <summary> Gets the touch data at the beginning of the touch </summary>
        public TouchData TouchData { get; private set; }
        /// <summary> Gets whether an object or UI was touched while the touch was begun </summary>
        public bool TouchedObjectOrUi { get; private set; }
        /// <summary> Gets the pressure threshold of the touch </summary>
        public float Threshold { get; private set; }

        #endregion Properties

        #region Enums (1)

        /// <summary> Mode of presure touch </summary>
        public enum Mode
        {
            /// <summary>
            /// Values follow declaration order, Exceeded = 0 and Released = 1. Reordering changes
            /// any stored or compared integer.
            /// </summary>
            Exceeded,
            Released
        }

        #endregion Enums
    }
}
