using Lanvivia.Collections.Generic;

namespace Lanvivia.Execution
{
	/// <summary>
	/// Work queued from any thread and run on the thread that calls Process, in the order queued.
	/// Work queued while Process runs waits for the next call.
	/// </summary>
	public class ExecutionQueue
	{
		private readonly List<IExecutable> queue = new List<IExecutable>();

		public void Enqueue(IExecutable execution)
		{
			lock (queue)
			{
				queue.Add(execution);
			}
		}

		public void Remove(IExecutable execution)
		{
			lock (queue)
			{
				queue.Remove(execution);
			}
		}

		public void Process()
		{
			IExecutable[] executions;
			lock (queue)
			{
				executions = queue.ToArray();
				queue.Clear();
			}

			foreach (IExecutable execution in executions)
			{
				execution.Execute();
			}
		}

		public void Shutdown()
		{
			lock (queue)
			{
				queue.Clear();
			}
		}
	}
}
