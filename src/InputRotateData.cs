using UnityEngine;

namespace Lanvivia
{
	public class InputRotateData
	{
		private float previousRotateValue = 0f;
		private float previousPanRotateValue = 0f;

		public InputRotateData(Vector2 touch1Position, Vector2 touch2Position)
		{
			// Previous values are seeded from the same touches first, so the first DeltaRotate is
			// zero.
			previousRotateValue = GetTouchRotate(touch1Position, touch2Position);
			previousPanRotateValue = GetTouchPanRotate(touch1Position, touch2Position);
			UpdateRotate(touch1Position, touch2Position, null, null);
		}

		public InputRotateData(float rotateValue)
		{
			UpdateRotate(rotateValue, null, null);
		}

		public float DeltaRotate { get; private set; }
		public InputTiltData TiltData { get; private set; }
		public InputZoomData ZoomData { get; private set; }
		//the following describes the amount of pan rotation required for a 90 degree rotation
		public static float PanRotationScale => (Screen.width / 2.0f) / 90.0f;

		private static float GetTouchRotate(Vector2 touch1Position, Vector2 touch2Position)
		{
			Vector2 differenceVector = (touch2Position - touch1Position).normalized;
			float radians = Mathf.Atan2(differenceVector.y, differenceVector.x);
			return radians * Mathf.Rad2Deg;
		}

		private static float GetTouchPanRotate(Vector2 touch1Position, Vector2 touch2Position)
		{
			//use dominant axis and nothing else
			float averageX = (touch1Position.x + touch2Position.x) / 2;
			// Pixels per degree: half the screen width maps to 90 degrees, so on a 1080-wide
			// screen the scale is 6 and an average x of 540 reads as 90.
			return (averageX) / PanRotationScale;
		}

		//sometimes people are panning left, instead of rotating the health volumetric ball, thus to detect
		//this, one could check if the angle has moved a significant amount with reference to it's intial start.
		public void UpdateRotate(Vector2 touch1Position, Vector2 touch2Position, InputTiltData currentTiltData, InputZoomData currentZoomData)
		{
			//next we need to calculate the delta rotate
			float currentRotate = GetTouchRotate(touch1Position, touch2Position);
			float currentPanRotate = GetTouchPanRotate(touch1Position, touch2Position);
			// DeltaAngle wraps both deltas into -180 to 180, so crossing the atan2 seam does not
			// jump by 360.
			float rotateDelta = Mathf.DeltaAngle(previousRotateValue, currentRotate);
			float panRotateDelta = Mathf.DeltaAngle(previousPanRotateValue, currentPanRotate);

			//lets detect the highest value between the two and take that as the rotateDelta
			DeltaRotate = (Mathf.Abs(rotateDelta) > Mathf.Abs(panRotateDelta)) ? rotateDelta : panRotateDelta;

			//Update the magnitude, to the current and update the tilt and zoom
			previousRotateValue = currentRotate;
			previousPanRotateValue = currentPanRotate;
			TiltData = currentTiltData;
			ZoomData = currentZoomData;
		}

		public void UpdateRotate(float rotateValue, InputTiltData currentTiltData, InputZoomData currentZoomData)
		{
			// Direct value path: no previous value is read or stored, so the touch baselines stay
			// as they were.
			DeltaRotate = rotateValue;
			TiltData = currentTiltData;
			ZoomData = currentZoomData;
		}
	}
}
