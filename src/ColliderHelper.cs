/*
 * Finds the eight corners of a BoxCollider, in world space or in another transform's local space,
 * and uses them for an oriented box overlap test. BoxCollidersIntersect rejects pairs whose world
 * bounds miss, then moves each box's corners into the other box's local space, where that box is
 * an axis-aligned Bounds, and reports a hit when a corner lies inside or an edge crosses it.
 */
using UnityEngine;


namespace Lanvivia
{
	/// <summary>
	/// Helper functions for box collider corners and intersection tests.
	/// </summary>
	public static class ColliderHelper
	{
		/// <summary>
		/// Corners 0 to 3 lie on the +z face and 4 to 7 on the -z face in the same order; corner 0
		/// is all-plus and corner 6 all-minus, so they are diagonally opposite, which
		/// GetBoxColliderRays relies on.
		/// </summary>
		public static Vector3[] GetBoxColliderWorldCorners(BoxCollider boxCollider)
		{
			var transform = boxCollider.transform;
			var corners = new Vector3[8];
			var center = boxCollider.center;
			var extents = boxCollider.size * 0.5f;
			corners[0] = transform.TransformPoint(center + extents);
			corners[1] = transform.TransformPoint(center + new Vector3(-extents.x, extents.y, extents.z));
			corners[2] = transform.TransformPoint(center + new Vector3(-extents.x, -extents.y, extents.z));
			corners[3] = transform.TransformPoint(center + new Vector3(extents.x, -extents.y, extents.z));
			corners[4] = transform.TransformPoint(center + new Vector3(extents.x, extents.y, -extents.z));
			corners[5] = transform.TransformPoint(center + new Vector3(-extents.x, extents.y, -extents.z));
			corners[6] = transform.TransformPoint(center - extents);
			corners[7] = transform.TransformPoint(center + new Vector3(extents.x, -extents.y, -extents.z));
			
			return corners;
		}

		public static Vector3[] GetBoxColliderRelativeCorners(BoxCollider boxCollider, Transform relativeTransform)
		{
			Vector3[] worldverts = GetBoxColliderWorldCorners (boxCollider);
			for (int i = 0; i < 8; ++i)
				worldverts [i] = relativeTransform.InverseTransformPoint(worldverts[i]);
			return worldverts;
		}

		class EdgeRay
		{
			public readonly Ray Ray;
			public readonly float Distance;

			public EdgeRay(Ray edgeRay, float edgeLength)
			{
				this.Ray = edgeRay;
				this.Distance = edgeLength;
			}

			/// <summary>
			/// The Ray constructor normalises the direction, so Distance, the edge length, equals
			/// the hit distance at the far corner.
			/// </summary>
			public EdgeRay(Vector3[] cornerList, int startVertex, int endVertex)
			{
				Vector3 edgeVector = cornerList[endVertex] - cornerList[startVertex];
				this.Ray = new Ray(cornerList[startVertex], edgeVector);
				this.Distance = edgeVector.magnitude;
			}
		}

		private static EdgeRay[] GetBoxColliderRays(Vector3[] corners)
		{
			// All twelve edges: three leave corner 0, three leave corner 6 and six join the rest;
			// each EdgeRay keeps the edge length so hits past the far corner can be rejected.
			return new EdgeRay[]
			{
				// From corners[0]
				new EdgeRay(corners, 0, 1),
				new EdgeRay(corners, 0, 4),
				new EdgeRay(corners, 0, 3),
		
				// From corners[6]
				new EdgeRay(corners, 6, 2),
				new EdgeRay(corners, 6, 7),
				new EdgeRay(corners, 6, 5),

				// Between the other corners
				new EdgeRay(corners, 1, 2),
				new EdgeRay(corners, 2, 3),
				new EdgeRay(corners, 3, 7),
				new EdgeRay(corners, 7, 4),
				new EdgeRay(corners, 4, 5),
				new EdgeRay(corners, 5, 1)
			};
		}

		static bool CheckBoundsIntersection(Bounds bounds, Vector3[] corners)
		{
			foreach (Vector3 corner in corners) {
				if (bounds.Contains(corner))
					return true;
			}

			EdgeRay[] rays = GetBoxColliderRays (corners);
			foreach (EdgeRay edgeRay in rays) {
				float distance;
				if (bounds.IntersectRay (edgeRay.Ray, out distance)) {
					// A hit farther than the edge length lies on the ray's extension past the end
					// corner, not on the edge.
					if (distance <= edgeRay.Distance)
						return true;
				}
			}
			return false;
		}

		public static bool BoxCollidersIntersect(BoxCollider boxCollider, BoxCollider otherBoxCollider)
		{
			if (boxCollider.bounds.Intersects (otherBoxCollider.bounds)) {
				Bounds bounds = new Bounds (boxCollider.center, boxCollider.size);
				Vector3[] corners = GetBoxColliderRelativeCorners (otherBoxCollider, boxCollider.transform);
				if (CheckBoundsIntersection (bounds, corners))
					return true;
				
				// Roles are swapped because one box can cross the other with none of its corners
				// inside and none of its edges through it, while the other's edges do pass through
				// it.
				bounds = new Bounds (otherBoxCollider.center, otherBoxCollider.size);
				corners = GetBoxColliderRelativeCorners (boxCollider, otherBoxCollider.transform);
				if (CheckBoundsIntersection (bounds, corners))
					return true;
			}
			return false;
		}

	}
}
