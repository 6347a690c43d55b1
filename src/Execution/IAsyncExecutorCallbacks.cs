using System;

namespace Lanvivia.Execution
{
	/// <summary>
	/// The outcomes of an executor, each raised with the executor itself.
	/// </summary>
	public interface IAsyncExecutorCallbacks<TExecutor>
	{
		event Action<TExecutor> onCancel;
		event Action<TExecutor> onComplete;
		event Action<TExecutor, IError> onFailed;
		event Action<TExecutor, Exception> onException;
	}
}
