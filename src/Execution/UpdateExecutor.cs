/*
 * Runs a delegate every frame of the chosen UpdateType until it returns UpdateState.Finished.
 * BeginExecution registers HandleUpdate with UnityAsyncExecution, which calls it through an
 * UpdateCollection. HandleUpdate stores the returned state, and Finished triggers OnComplete and
 * lets the collection drop the delegate. Cancel sets the state to Finished itself, and IsExecuting
 * reads that stored state.
 */
using System;
using Lanvivia.Profiling;
using UnityEngine;

namespace Lanvivia.Execution
{
	public class UpdateExecutor : BaseExecutor<UpdateExecutor>
	{
		private UpdateType updateType;
		/// <summary>
		/// IsExecuting is true only while this equals Updating, so it turns true after the first
		/// HandleUpdate that returns Updating, not at registration.
		/// </summary>
		private UpdateState currentUpdateState;

		protected UpdateExecutor()
		{
		}

		protected UpdateState HandleUpdate()
		{
			// Callbacks must be this class's own Callbacks type, which both Create overloads
			// guarantee.
			currentUpdateState = (callbacks as UpdateExecutor.Callbacks).HandleUpdate();

			if (currentUpdateState == UpdateState.Finished)
			{
				OnComplete();
			}

			return currentUpdateState;
		}

		protected override string debugInfo
		{
			get { return (callbacks as UpdateExecutor.Callbacks).onUpdate.ToString(); }
		}

		public override bool IsExecuting
		{
			get { return (currentUpdateState == UpdateState.Updating); }
		}

		protected override void BeginExecution(UnityAsyncExecution executionHandler)
		{
			base.BeginExecution(executionHandler);

			// HandleUpdate becomes a new delegate instance here and again in EndExecution. Removal
			// works because delegate equality compares target and method.
			executionHandler.AddUpdateDelegate(HandleUpdate, updateType);
		}

		protected override void EndExecution()
		{
			executionHandler.RemoveUpdateDelegate(HandleUpdate, updateType);

			base.EndExecution();
		}

		public override bool Cancel()
		{
			if (IsExecuting)
			{
				// Set before OnCancel so IsExecuting is already false during the cancel callbacks,
				// and a later Dispose does not cancel again.
				currentUpdateState = UpdateState.Finished;
				OnCancel();

				return true;
			}
			else
			{
				throw new InvalidOperationException("Cannot cancel an update-executor that isn't currently executing.");
			}
		}

		public override void Dispose()
		{
			if (IsExecuting)
			{
				Cancel();
			}

			base.Dispose();
		}

		public static UpdateExecutor Create(UpdateExecutor.Callbacks callbacks, UpdateType updateType = UpdateType.Update)
		{
			var executor = ScriptableObject.CreateInstance<UpdateExecutor>();
			executor.callbacks = callbacks;
			executor.updateType = updateType;

			return executor;
		}

		/// <summary>
		/// Wraps a bare delegate in Callbacks and defers to the other overload.
		/// </summary>
		public static UpdateExecutor Create(UpdateDelegate updateDelegate, UpdateType updateType = UpdateType.Update)
		{
			var callbacks = new UpdateExecutor.Callbacks(updateDelegate);
			return Create(callbacks, updateType);
		}

		public new class Callbacks : BaseExecutor<UpdateExecutor>.Callbacks
		{
			private readonly ProfilerSample profiler;

			public readonly UpdateDelegate onUpdate;

			public Callbacks(UpdateDelegate onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			internal UpdateState HandleUpdate()
			{
				return onUpdate();
			}
		}
	}
}
