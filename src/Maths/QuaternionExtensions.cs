using UnityEngine;

namespace Lanvivia.Maths
{
	public static class QuaternionExtensions
	{
		/// <summary>
		/// The direction the rotation turns the forward axis to.
		/// </summary>
		public static Normal GetForward(this Quaternion rotation)
		{
			return Normal.FromNormalisedVector(rotation * Vector3.forward);
		}
	}
}
