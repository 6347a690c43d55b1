/*
 * Rect extension methods that rebuild rectangles from min and max edges through Rect.MinMaxRect.
 * They cover normalisation, bounding union, intersection, growing to a point and translation.
 */
using UnityEngine;

namespace Lanvivia
{
	/// <summary> Helper methods for Unity's <see cref="Rect"/> class. </summary>
	public static class RectExtensions
	{
		#region Methods

		public static Rect NonInverted ( this Rect rectangle
			)
		{
			// A negative width or height puts xMin above xMax; Rect(10, 0, -4, 2) has xMin 10 and
			// xMax 6 and comes back as x 6, width 4.
			return Rect.MinMaxRect ( Mathf.Min ( rectangle.xMin, rectangle.xMax ), Mathf.Min ( rectangle.yMin, rectangle.yMax ), Mathf.Max ( rectangle.xMin, rectangle.xMax ), Mathf.Max ( rectangle.yMin, rectangle.yMax ) );
		}
        
		/// <summary> Combines two rectangles. </summary>
		public static Rect Union ( this Rect rectangle, Rect otherRectangle
			)
		{
			// Takes the outer edges of both inputs, so any gap between them is included: (0,0,1,1)
			// with (3,3,1,1) gives (0,0) to (4,4).
			float minX = Mathf.Min ( rectangle.xMin, otherRectangle.xMin )
				, maxX = Mathf.Max ( rectangle.xMax, otherRectangle.xMax )
				, minY = Mathf.Min ( rectangle.yMin, otherRectangle.yMin )
				, maxY = Mathf.Max ( rectangle.yMax, otherRectangle.yMax );
            
			return Rect.MinMaxRect ( minX, minY, maxX, maxY );
		}
        
		/// <summary> Intersects two rectangles. </summary>
		public static bool Intersect ( this Rect rectangle, Rect otherRectangle, out Rect intersection
			)
		{
			float minX = Mathf.Max ( rectangle.xMin, otherRectangle.xMin )
				, maxX = Mathf.Min ( rectangle.xMax, otherRectangle.xMax )
				, minY = Mathf.Max ( rectangle.yMin, otherRectangle.yMin )
				, maxY = Mathf.Min ( rectangle.yMax, otherRectangle.yMax );

			// intersection is assigned even when there is no overlap, and then has inverted edges;
			// edges that only touch return true with zero width or height. For (0,0,4,4) and
			// (2,2,4,4) it gives (2,2) to (4,4).
			intersection = Rect.MinMaxRect ( minX, minY, maxX, maxY );
			return maxX >= minX && maxY >= minY;
		}
        
		/// <summary> Adds a point to encapsulate within a rectangle. </summary>
		public static Rect AddPoint ( this Rect rectangle, Vector2 point
			)
		{
			// A point already inside leaves the rectangle unchanged; the point (5, 1) stretches
			// (0,0,2,2) to width 5.
			float minX = Mathf.Min ( rectangle.xMin, point.x )
				, maxX = Mathf.Max ( rectangle.xMax, point.x )
				, minY = Mathf.Min ( rectangle.yMin, point.y )
				, maxY = Mathf.Max ( rectangle.yMax, point.y );
            
			return Rect.MinMaxRect ( minX, minY, maxX, maxY );
		}
        
		/// <summary> Offsets a rectangle. </summary>
		public static Rect Offset ( this Rect rectangle, Vector2 offset
			)
		{
			// Both edges on each axis shift by the same amount, so width and height are kept.
			float minX = rectangle.xMin + offset.x
				, maxX = rectangle.xMax + offset.x
				, minY = rectangle.yMin + offset.y
				, maxY = rectangle.yMax + offset.y;

			return Rect.MinMaxRect ( minX, minY, maxX, maxY );
		}
        
		#endregion
	}
}
