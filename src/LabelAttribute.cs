using UnityEngine;

namespace Lanvivia
{
	/// <summary>
	///   Use before a int, float, bool or string field in a MonoBehaviour to set its custom label.
	/// </summary>
	public class LabelAttribute : PropertyAttribute
	{
		public readonly string label;

		public LabelAttribute(string overrideLabel)
		{
			// Takes effect only through a PropertyDrawer that reads label.
			label = overrideLabel;
		}
	}
}
