namespace Lanvivia.Execution
{
	/// <summary>
	/// The engine update phase a delegate runs in.
	/// </summary>
	public enum UpdateType
	{
		Update,
		LateUpdate,
		FixedUpdate
	}
}
