using UnityEngine;

namespace Lanvivia
{
	public class InputZoomData
	{
		//previous distance between the two touches
		private float	previousZoomValue;

		private const float handheldDamping = 0.5f;

		public InputZoomData(Vector3 touch1Position, Vector3 touch2Position)
		{
			LifespanDeltaZoom = 0f;
			// Seeded before the first update so the first DeltaZoom is zero.
			previousZoomValue = GetTouchMagnitude(touch1Position, touch2Position);
			UpdateZoom(touch1Position, touch2Position, null, null);
		}

		public InputZoomData(float zoomValue)
		{
			LifespanDeltaZoom = 0f;
			UpdateZoom(zoomValue, null, null);
		}

		//how much the zoom has changed positively or negatively in the unit delta
		public float					DeltaZoom { get; private set; }
		public float					LifespanDeltaZoom { get; private set; }
		public Vector3					ZoomCentre { get; private set; }
		public InputTiltData			TiltData { get; private set; }
		public InputRotateData			RotateData { get; private set; }

		private float					GetTouchMagnitude(Vector3 touch1Position, Vector3 touch2Position)
		{
			return (touch2Position - touch1Position).magnitude;
		}
		
		public void UpdateZoom(Vector3 touch1Position, Vector3 touch2Position, InputTiltData currentTiltData, InputRotateData currentRotateData)
		{
			//next we need to calculate the delta zoom
			float currentTouchMagnitude = GetTouchMagnitude(touch1Position, touch2Position);
			ZoomCentre = (touch1Position + touch2Position) * 0.5f;
			// Positive when the fingers spread: 100 pixels apart then 130 gives +30.
			DeltaZoom = currentTouchMagnitude - previousZoomValue;

			//Update the magnitude, to the current, so the following frame will yield a valid movement
			previousZoomValue = currentTouchMagnitude;
			TiltData = currentTiltData;
			RotateData = currentRotateData;

			// Running total since construction: distances 100, 130, 120 give +30 then -10, a
			// lifespan total of +20.
			LifespanDeltaZoom += DeltaZoom;
		}

		//when in unity editor, the Input class Input.GetAxis("Zoom"); returns a damp value
		//since zoom is based on screen movements, the following is needed to be referenced
		//loosely towards the Input.GetAxis("Zoom") in unity from:
		//https://docs.unity3d.com/ScriptReference/Input.GetAxis.html
		//the value is updated through direct assignment
		public void UpdateZoom(float zoomValue, InputTiltData currentTiltData, InputRotateData currentRotateData)
		{
			DeltaZoom = zoomValue;
			// With no touch pair the zoom is centred on the mouse position.
			ZoomCentre = Input.mousePosition;
			TiltData = currentTiltData;
			RotateData = currentRotateData;
			LifespanDeltaZoom += DeltaZoom;
		}
	}
}
