/*
 * Holds two hidden serialized strings, a source scene path and hash.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
	public class ResolutionConverter : MonoBehaviour
	{
		[HideInInspector]
		public string sourceScenePath;

		[HideInInspector]
		public string sourceSceneHash;
	}
}
