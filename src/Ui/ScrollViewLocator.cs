using UnityEngine;
using UnityEngine.Serialization;

namespace Lanvivia.Ui
{
	/// <summary>
	/// Marker class that a level can use to get scroll view animation positional data from the designer.
	/// </summary>
	public class ScrollViewLocator : UnityBehaviour, IUiLocator
	{
		[FormerlySerializedAs("id")]
		public string locatorId;

		public string Id { get { return locatorId; } }
		/// <summary>
		/// Local x and y only. z is dropped.
		/// </summary>
		public Vector2 Position { get { return new Vector2(transform.localPosition.x, transform.localPosition.y); } }

		/// <summary>
		/// Needs both the component enabled and the object active in the hierarchy.
		/// </summary>
		public bool Active { get { return enabled && gameObject.activeInHierarchy; } }
	}
}
