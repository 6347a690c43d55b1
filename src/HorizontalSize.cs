using UnityEngine;

namespace Lanvivia
{	
	/// <summary>
	/// Adding to a camera object adjusts the orthographic size to match the
	/// correct horizontal size based on the screen ratio.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	[ExecuteInEditMode]
	public class HorizontalSize : MonoBehaviour
	{
		public float size = 5f;

		private Camera targetCamera;

		public void Awake()
		{
			targetCamera = GetComponent<Camera>();

			if (targetCamera == null)
			{
				this.enabled = false;
			}
		}

		protected virtual void OnEnable()
		{
			Refresh();
		}  
		
		protected virtual void Update()
		{      
			Refresh();
		}  

		protected void Refresh()
		{
			// size is half the visible width in world units: at 1920x1080 and size 5,
			// orthographicSize is 2.8125 and the view is 10 units wide.
			targetCamera.orthographicSize = size * ((float)targetCamera.pixelHeight / (float)targetCamera.pixelWidth);  
		}
	}
}
