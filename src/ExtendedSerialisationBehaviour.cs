namespace Lanvivia
{
	/// <summary>
	/// The attributes are protected, so only this class and its subclasses can name them on their
	/// members.
	/// </summary>
	public class ExtendedSerialisationBehaviour : UnityBehaviour
	{
		#region Attributes

		/// <summary>
		/// Base class of the extended attributes.
		/// </summary>
		protected class ExtendedAttribute : System.Attribute
		{
		}

		/// <summary>
		/// Marks a member to be ignored by prefab serialisation.
		/// </summary>
		protected class IgnorePrefabSerialisationAttribute : ExtendedAttribute
		{
		}

		/// <summary>
		/// Marks a member to be nulled by prefab serialisation.
		/// </summary>
		protected class NullPrefabSerialisationAttribute : ExtendedAttribute
		{
		}

		#endregion Attributes


		#region Public Interfaces
		public interface ISerialisationControl
		{
			bool AllowPrefabReferences { get; }
		}
		#endregion Public Interfaces
	}
}
