using UnityEngine;

namespace Lanvivia
{
	public class InputTiltData
	{
		private float previousTiltValue = 0f;

		public InputTiltData(Vector2 touch1Position, Vector2 touch2Position)
		{
			// Seeding previousTiltValue first makes the first DeltaTilt zero.
			previousTiltValue = GetTouchTilt(touch1Position, touch2Position);
			UpdateTilt(touch1Position, touch2Position, null, null);
		}

		public InputTiltData(float tiltValue)
		{
			UpdateTilt(tiltValue, null, null);
		}

		//how much the tilt has changed positively or negatively in the unit delta
		public float DeltaTilt { get; private set; }
		public InputZoomData ZoomData { get; private set; }
		public InputRotateData RotateData { get; private set; }

		private static float GetTouchTilt(Vector2 touch1Position, Vector2 touch2Position)
		{
			//ignore the x axis and return the average of the two y positions and mid way through the touches
			return ((touch1Position.y + touch2Position.y) / 2.0f);
		}

		public void UpdateTilt(Vector2 touch1Position, Vector2 touch2Position, InputZoomData currentZoomData, InputRotateData currentRotateData)
		{
			//next we need to calculate the delta tilt
			float currentTilt = GetTouchTilt(touch1Position, touch2Position);
			// Positive when the touches' midpoint moves up the screen in pixels: averages of 200
			// then 230 give +30.
			DeltaTilt = currentTilt - previousTiltValue;
			
			//Update the magnitude, to the current, so the following frame will yield a valid movement
			previousTiltValue = currentTilt;
			ZoomData = currentZoomData;
			RotateData = currentRotateData;
		}

		public void UpdateTilt(float tiltValue, InputZoomData currentZoomData, InputRotateData currentRotateData)
		{
			// This path leaves previousTiltValue untouched, so the next touch update still
			// measures from the last touch position.
			DeltaTilt = tiltValue;
			ZoomData = currentZoomData;
			RotateData = currentRotateData;
		}
	}
}
