/*
 * Timeline clip asset that resolves a serialised list of exposed GameObject references into a new
 * array for a new DestroyObjectsPlayable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
	public class DestroyObjectsPlayableAsset : PlayableAsset
	{
		/// <summary>
		/// One list entry, holding the exposed reference for one object to destroy.
		/// </summary>
		[System.Serializable]
		public struct ObjectRef
		{
			public ExposedReference<GameObject> objectReference;
		}
		[SerializeField]
		public List<ObjectRef> objectsToDestroy;

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			var playable = ScriptPlayable<DestroyObjectsPlayable>.Create(graph);
			
			if(objectsToDestroy != null)
			{
				// A new array is made for each graph, so the behaviour nulling destroyed entries
				// does not touch the asset's list.
				var gameObjectsToDestroy = new GameObject[objectsToDestroy.Count];
				IExposedPropertyTable resolver = graph.GetResolver();
				for (int i = 0; i < objectsToDestroy.Count; i++)
				{
					// An entry that doesn't resolve stays null in the array, and the behaviour
					// skips it.
					gameObjectsToDestroy[i] = objectsToDestroy[i].objectReference.Resolve(resolver);
				}
				playable.GetBehaviour().Setup(gameObjectsToDestroy);
			}

			return playable;
		}
	}
}
