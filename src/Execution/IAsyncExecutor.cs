namespace Lanvivia.Execution
{
	/// <summary>
	/// Work that runs over frames until it completes, fails or is cancelled.
	/// </summary>
	public interface IAsyncExecutor : IHandle
	{
		bool IsExecuting { get; }
	}
}
