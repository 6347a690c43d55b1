/*
 * Timeline behaviour that, when its clip starts playing, destroys the game objects given to Setup,
 * then unloads unused assets and runs a garbage collection.
 */
using System;
using Lanvivia.Hierarchy;
using UnityEngine;
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
	[Serializable]
	public class DestroyObjectsPlayable : PlayableBehaviour
	{
		private GameObject[] objectsToDestroy;


		public void Setup(GameObject[] objectsToDestroy)
		{
			this.objectsToDestroy = objectsToDestroy;
		}
		override public void OnBehaviourPlay(UnityEngine.Playables.Playable playable, FrameData info)
		{
			if(objectsToDestroy != null)
			{
				for (int i = 0; i < objectsToDestroy.Length; i++)
				{
					// Unity's bool conversion is false for destroyed or missing objects, and each
					// entry is nulled after it is destroyed, so a replay skips those entries.
					if (objectsToDestroy[i])
					{
						HierarchyHelper.Destroy(objectsToDestroy[i]);
						objectsToDestroy[i] = null;
					}
				}

				Resources.UnloadUnusedAssets();
				System.GC.Collect();
			}
		}
	}
}
