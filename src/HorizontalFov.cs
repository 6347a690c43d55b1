using UnityEngine;

namespace Lanvivia
{
	/// <summary>
	/// Adding to a camera object adjusts the vertical setting to match
	/// the correct horizontal FOV based on the screen ratio.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	[ExecuteInEditMode]
	public class HorizontalFov : MonoBehaviour
	{
		/// <summary>
		/// Horizontal angle in degrees; Refresh derives the camera's vertical field of view from
		/// it.
		/// </summary>
		[SerializeField, Range(1.0f, 179.0f)] 
		private  float fieldOfView = 45.0f;  

		private Camera targetCamera;

		public void Awake()
		{
			targetCamera = GetComponent<Camera>();

			// Refresh needs the camera, so without one the component turns itself off.
			if (targetCamera == null)
			{
				this.enabled = false;
			}
		}

		protected virtual void OnEnable()
		{
			Refresh();
		}  
		
		/// <summary>
		/// Runs every frame, in edit mode too, so resizes and rotations are tracked.
		/// </summary>
		protected virtual void Update()
		{      
			Refresh();
		}  

		protected void Refresh()
		{     
			//set up the horizontal fov, calculating the ratio via alpha = 2 * atan(tan(B/2) * A / B), A = width, B = height
			//and taking the radian converted to degrees.
			
			float width = targetCamera.pixelWidth;
			float halfFovRadian = Mathf.Deg2Rad * (fieldOfView / 2.0f);
			float tangent = Mathf.Tan(halfFovRadian);
			float horizontalRatio = width / tangent;
			float height = targetCamera.pixelHeight;
			// At 45 degrees and 1920x1080: tan 22.5 = 0.414, 1080 * 0.414 / 1920 = 0.233, atan
			// gives 13.1, so the vertical fov is 26.2.
			float vertical = height / horizontalRatio;
			float fovRadian = Mathf.Atan(vertical);
			float fov = Mathf.Rad2Deg * (fovRadian * 2.0f);
			targetCamera.fieldOfView = fov;
		}
	}
}
