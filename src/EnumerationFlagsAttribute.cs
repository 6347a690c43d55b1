using UnityEngine;

namespace Lanvivia
{
	// Class created to group enums together in the editor.
	public class EnumerationFlagsAttribute : PropertyAttribute
	{
	}
}
