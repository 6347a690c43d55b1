namespace Lanvivia.Execution
{
	/// <summary>
	/// What an update callback reports: Updating keeps it registered, Finished ends it.
	/// </summary>
	public enum UpdateState
	{
		Updating,
		Finished
	}
}
