/*
 * Holds a position, a rotation and a scale as plain settable values that are not tied to any
 * Transform. Rotation defaults to identity and scale to one when they are not given.
 */
using Lanvivia.Maths;

using UnityEngine;

namespace Lanvivia.Hierarchy
{
	public class DummyLocator : IMutableLocator, ILocator
	{
		public DummyLocator(Vector3 position)
		{
			this.position = position;
			rotation = Quaternion.identity;
			scale = Vector3.one;
		}

		public DummyLocator(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;

			scale = Vector3.one;
		}

		public DummyLocator(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
		}

		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; }
		public Vector3 scale { get; set; }
		/// <summary>
		/// Computed on every read from the current rotation, so it follows later rotation changes.
		/// </summary>
		public Normal forward
		{
			get
			{
				return rotation.GetForward();
			}
		}
	}
}
