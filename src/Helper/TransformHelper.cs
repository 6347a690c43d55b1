using UnityEngine;

namespace Lanvivia.Helper
{
	public static class TransformHelper
	{
		/// <summary>
		/// The names from the root down to the transform, joined by '/', such as "Root/Child".
		/// </summary>
		public static string GetPathOfNames(Transform transform)
		{
			var names = new System.Collections.Generic.List<string>();
			for (Transform current = transform; current != null; current = current.parent)
			{
				names.Insert(0, current.name);
			}

			return string.Join("/", names);
		}
	}
}
