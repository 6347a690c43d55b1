/*
 * Helper that interpolates between two rectangles.
 */
using Lanvivia.Exceptions;
using UnityEngine;

namespace Lanvivia
{
	public static class RectHelper
	{
		public static Rect Lerp(Rect source, Rect destination, float alpha)
		{
			// Interpolates each edge, not position and size. Mathf.Lerp clamps alpha to 0..1, so
			// halfway between (0,0,2,2) and (4,4,2,2) gives (2,2,2,2).
			float xMin = Mathf.Lerp(source.xMin, destination.xMin, alpha);
			float yMin = Mathf.Lerp(source.yMin, destination.yMin, alpha);
			float xMax = Mathf.Lerp(source.xMax, destination.xMax, alpha);
			float yMax = Mathf.Lerp(source.yMax, destination.yMax, alpha);

			return new Rect(xMin, yMin, (xMax - xMin), (yMax - yMin));
		}
	}
}
