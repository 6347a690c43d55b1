using UnityEngine;

namespace Lanvivia.Helper
{
	public static class ScreenSizeHelper
	{
		/// <summary>
		/// Converts a distance on the screen from pixels to inches at the screen's density.
		/// </summary>
		public static float ConvertPixelsToInches(float pixels)
		{
			return pixels / Screen.dpi;
		}

		public static Vector2 ScreenResolution
		{
			get { return new Vector2(Screen.width, Screen.height); }
		}

		/// <summary>
		/// The screen's diagonal in inches.
		/// </summary>
		public static float PhysicalScreenSizeInInches
		{
			get { return ConvertPixelsToInches(ScreenResolution.magnitude); }
		}
	}
}
