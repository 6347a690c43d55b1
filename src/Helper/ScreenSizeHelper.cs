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
	}
}
