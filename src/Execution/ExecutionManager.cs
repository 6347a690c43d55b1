/*
 * Holds an ExecutionQueue that the engine drains once per frame in Update. Callers can schedule
 * IExecutable work or a plain Action, and OnShutdown shuts the queue down before the base manager
 * does.
 */
using System;
using UnityEngine;

namespace Lanvivia.Execution
{
	public class ExecutionManager : Manager
	{
		private ExecutionQueue executionQueue;

		public ExecutionManager()
		{

		}

		public override void Awake()
		{
			base.Awake();

			// Created in Awake, not the constructor, so Update, both EnqueueExecution overloads
			// and RemoveExecution need Awake to have run first.
			executionQueue = new ExecutionQueue();
		}

		protected void Update()
		{
			executionQueue.Process();
		}
		
		public void EnqueueExecution(IExecutable execution)
		{
			executionQueue.Enqueue(execution);
		}

		public void EnqueueExecution(Action executionAction)
		{
			executionQueue.Enqueue(new ExecutableAction(executionAction));
		}

		public void RemoveExecution(IExecutable execution)
		{
			executionQueue.Remove(execution);
		}

		protected override void OnShutdown()
		{
			executionQueue.Shutdown();

			base.OnShutdown();
		}

		/// <summary>
		/// Adapts an Action to IExecutable so both EnqueueExecution overloads feed the same queue.
		/// </summary>
		private class ExecutableAction : IExecutable
		{
			public readonly Action Action;

			public ExecutableAction(Action executeAction)
			{
				this.Action = executeAction;
			}

			public void Execute()
			{
				Action.Invoke();
			}
		}
	}
}
