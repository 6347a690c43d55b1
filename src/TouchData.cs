using System.Linq;
using Lanvivia.Helper;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lanvivia
{
    /// <summary>
    /// This will take the unity (new) Touch type data. Many of the properties will not work on mobile devices, but will work via the editor.
    /// 1. Pressure (only works on android certain devices, or via the editor with certain touch-devices)
    /// 2. Azimuth angle (only works on Android & Windows 8!)
    /// 3. Radius (only works for mobile devices)
    /// 4. Type of touch (check radius variance to determine if it is a finger or stylus)
    /// In addition, we care about the following for the profiling of touches  - these are not UNITY technically:
    /// 1. Duration (in regards to its lifespan from start to end)
    /// 2. Whether a touch is intentionally moved after the touch has began, which we can use in order to determine how to respond during an end touch event.
    /// </summary>
    public class TouchData
    {
        #region Unity Properties

        // Only works in Android..
        public float AltitudeAngle { get; private set; }

        // Only works in Android & Windows 8..
        public float AzimuthAngle { get; private set; }

        public Vector2 DeltaPosition { get; private set; }

        // Not a unity property, allows us to run methods to determine if the touch was moved further than an arbitrary amount, thus, an intentional move, likely designed by whomever built this app. 
        public Vector2 DeltaPositionFromTouchStart
        {
            // This is measured between positions without the offset, so the touch offset never
            // affects it. startPosition is only set in the Began phase.
            get { return positionUnaffectedByOffset - startPosition; }
        }

        public float DeltaTime { get; private set; }

        public int FingerId { get; private set; }

        /// <summary>
        /// Currently the same value as the finger id.
        /// </summary>
        public int PointerId { get; private set; }

        // Only works on Android devices..
        public float MaximumPossiblePressure { get; private set; }

        public TouchPhase Phase { get; private set; }

        public Vector2 Position { get; private set; }

        /// <summary>
        /// This would be useful for all kinds of stuff once we can use it, anytime we need a little more data than simply 'hitting' or 'ending' a touch.
        /// </summary>
        public float Pressure { get; private set; }

        public float Radius { get; private set; }

        public float RadiusVariance { get; private set; }

        public Vector2 RawPosition { get; private set; }

        public int TapCount { get; private set; }

        public TouchType TypeOfTouch { get; private set; }

        #endregion

        // Gets whether this touch is over UI of this scene (not overlay/other canvases which contain raycasters, tho, camera has to see the UI, so the objects placement in the heirarchy)

        public bool IsOverUi { get; private set; }

        public bool HasAlwaysBeenOverUi { get; private set;}

        // If the touch was moved away from UI in its lifespan, and came back into UI, DidBeginOverUi will return true, whereas HasAlwaysBeenOverUi will be false
        // Thus, this is useful to determine if a touch can be regarded as a UI touch, or used for checking that we can pass through our touch via the screen
        public bool DidBeginOverUi { get; private set;}

        public bool HasBeenIntentionallyMovedDuringLifespan { get; private set; }

        /// <summary>
        /// Due to how often these values will be tested (sometimes multiple times per frame on one thread, or are used for logic switches in animation, etc.),
        /// it makes sense to do some maths and calculations once per update, which we can do here while the touch queue is dependable.
        /// </summary>
        /// <param name="touch"></param>
        /// <param name="touchOffset"></param>
        /// <param name="isOverUi"></param>
        public void UpdateTouchData(Touch touch, Vector2 touchOffset, bool isOverUi = false)
        {
            AltitudeAngle = touch.altitudeAngle;
            AzimuthAngle = touch.azimuthAngle;
            DeltaPosition = touch.deltaPosition;
            DeltaTime = touch.deltaTime;
            FingerId = touch.fingerId;
            PointerId = FingerId;
            MaximumPossiblePressure = touch.maximumPossiblePressure;
            Phase = touch.phase;
            Position = touch.position;
            positionUnaffectedByOffset = touch.position;
            // This is captured before Pressure is overwritten, so it holds the pressure from the
            // previous update.
            previousPressure = Pressure;
            Pressure = touch.pressure;
            Radius = touch.radius;
            RadiusVariance = touch.radiusVariance;
            RawPosition = touch.rawPosition;
            TapCount = touch.tapCount;
            TypeOfTouch = touch.type;

            switch (touch.phase)
            {
                // Began resets the lifespan state: the UI flags, the start position and the
                // movement latch. A reused TouchData starts clean only through this phase.
                case TouchPhase.Began:
                    HasAlwaysBeenOverUi = isOverUi;
                    DidBeginOverUi = isOverUi;
                    startPosition = positionUnaffectedByOffset;
                    HasBeenIntentionallyMovedDuringLifespan = false;
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    // The isOverUi argument is therefore ignored for these phases.
                    isOverUi = wasOverUiLastFrame; // An ending touch keeps the UI state it had in the previous frame
                    break;
            }

            // The offset is applied after positionUnaffectedByOffset was captured, so only
            // Position carries it. For example, a touch at (100, 200) with offset (0, -50) gives
            // Position (100, 150), while movement is still measured from (100, 200).
            Position += touchOffset;
            OverUiUpdate(isOverUi);
            CheckForIntentionalMovement();

            // This is stored after the Ended/Canceled override, so repeated end updates keep the
            // same UI state.
            wasOverUiLastFrame = isOverUi;
        }

        private void OverUiUpdate(bool isOverUi)
        {
            // HasAlwaysBeenOverUi is only cleared here and only set true in Began. A single update
            // off UI clears it for the rest of the lifespan.
            if (isOverUi == false)
            {
                HasAlwaysBeenOverUi = false;
            }

            IsOverUi = isOverUi;
        }
        
        /// <summary>
        /// This checks whether the touch was moved with purpose by gathering the magnitude of the change in position
        /// and comparing it against an arbitrary value based on pixels, which is about 0.05 inches
        /// </summary>
        private void CheckForIntentionalMovement()
        {
            // Once true, the flag stays true until the next Began.
            if (HasBeenIntentionallyMovedDuringLifespan)
            {
                return;
            }

            if (isInitialised == false)
            {
                return;
            }

            var newPosition = positionUnaffectedByOffset;
            // This is the straight-line distance from the start, not the path length. A finger
            // that wanders but stays within 0.05 inches of where it began is never flagged.
            var deltaMagnitude = (newPosition - startPosition).magnitude;
            var magnitudeInInches = ScreenSizeHelper.ConvertPixelsToInches(deltaMagnitude);
            HasBeenIntentionallyMovedDuringLifespan = magnitudeInInches > intentionalMovementThresholdInInches;
        }

        /// <summary>
        /// True on the update where the pressure rose above the threshold.
        /// </summary>
        public bool WasPressureExceeded(float pressureThreshold)
        {
            return previousPressure <= pressureThreshold && Pressure > pressureThreshold;
        }

        /// <summary>
        /// True on the update where the pressure fell back to the threshold or below.
        /// </summary>
        public bool WasPressureReleased(float pressureThreshold)
        {
            return previousPressure > pressureThreshold && Pressure <= pressureThreshold;
        }

        /// <summary>
        /// Any phase other than Ended or Canceled counts as active, including Stationary and Moved.
        /// </summary>
        public bool IsActive { get { return Phase != TouchPhase.Ended && Phase != TouchPhase.Canceled; } }

        public override string ToString()
        {
            return TypeHelper.GetDebugString(this);
        }
        
        const float intentionalMovementThresholdInInches = 0.05f;
        private Vector2 positionUnaffectedByOffset;

        public TouchData(Touch touch, Vector2 touchOffset, bool isOverUi = false)
        {
            // These defaults hold for a touch first seen in a phase other than Began. Began
            // overwrites both.
            HasAlwaysBeenOverUi = false;
            DidBeginOverUi = false;
            // This is set before the first update, so CheckForIntentionalMovement already runs on
            // it.
            isInitialised = true;
            UpdateTouchData(touch, touchOffset, isOverUi);
        }

        private bool isInitialised;
        private Vector2 startPosition;
        private bool wasOverUiLastFrame;
        private float previousPressure;
    }
}
