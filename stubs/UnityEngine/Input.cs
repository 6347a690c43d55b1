// A stand-in for the engine's input, not the engine: the touches are the ones Host gave for the
// frame, held still in later frames until they are lifted; the mouse is where Host puts it; no
// other device is attached, and every axis reads zero.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum TouchType
    {
        Direct,
        Indirect,
        Stylus
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }

    public static class Input
    {
        public static Touch[] touches
        {
            get { return (Touch[])Host.Touches.Clone(); }
        }

        public static int touchCount
        {
            get { return Host.Touches.Length; }
        }

        public static bool touchPressureSupported
        {
            get { return Host.TouchPressureSupported; }
        }

        public static Vector3 mousePosition
        {
            get { return Host.MousePosition; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Host.MouseButton(button, true);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return Host.MouseButton(button, false);
        }
    }
}
