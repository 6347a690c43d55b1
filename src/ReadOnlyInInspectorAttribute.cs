/*
 * Property attribute marking a field read-only in the inspector, with a flag for edits while the
 * scene is playing.
 */
using UnityEngine;

namespace Lanvivia
{
	public class ReadOnlyInInspectorAttribute : PropertyAttribute
	{
		public readonly bool allowPlayingScene;
		
		public ReadOnlyInInspectorAttribute(bool allowPlayingSceneEdit = false)
		{
			allowPlayingScene = allowPlayingSceneEdit;
		}
	}
}
