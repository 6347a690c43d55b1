/*
 * Runs an enumerator as one engine coroutine and flattens nested enumerators, so a yielded
 * enumerator finishes before its parent resumes. Create builds the executor as a ScriptableObject
 * and sets its callbacks and starting enumerator. BeginExecution wraps that enumerator in
 * UpdateEnumeratorCoroutine and asks UnityAsyncExecution to start it. The stored Coroutine handle
 * also serves as the running flag, so Cancel, EndExecution and the exception path all clear it.
 */
using System.Collections;
using Lanvivia.Collections.Generic;
using UnityEngine;

namespace Lanvivia.Execution
{
	public class CoroutineExecutor : BaseExecutor<CoroutineExecutor>
	{
		private Coroutine unityCoroutine;

		private IEnumerator initialEnumerator;

		public CoroutineExecutor()
		{

		}

		public override bool IsExecuting
		{
			get { return unityCoroutine != null; }
		}

		protected override void BeginExecution(UnityAsyncExecution executionHandler)
		{
			try
			{
				// Calling an iterator method runs none of its body, so stepping through nested
				// enumerators starts only when the engine first advances it.
				IEnumerator enumerator = UpdateEnumeratorCoroutine();

				base.BeginExecution(executionHandler);

				// The handler may step the enumerator at once. If everything finishes in that
				// first step, it returns null and IsExecuting stays false.
				unityCoroutine = executionHandler.CreateCoroutineForExecutor(enumerator, this);
			}
			catch (System.Exception exception)
			{
				// A throw from base setup or from starting the coroutine is reported through
				// OnException and leaves the executor marked as not running.
				OnException(exception);
				unityCoroutine = null;
			}
		}

		protected override void EndExecution()
		{
			// Goes through the handler first, while unityCoroutine is still set, so the handler
			// sees IsExecuting true and stops the engine coroutine. Clearing the field before this
			// call would skip that stop.
			executionHandler.CancelCoroutineExecutor(this);

			base.EndExecution();

			unityCoroutine = null;
		}

		public override bool Cancel()
		{
			if (IsExecuting)
			{
				OnCancel();

				unityCoroutine = null;

				return true;
			}
			else
			{
				throw new System.InvalidOperationException("Cannot cancel a coroutine that isn't currently executing.");
			}
		}

		protected override string debugInfo
		{
			get { return initialEnumerator.ToString(); }
		}

		/// <summary>
		/// Keeps enumerators on a stack and steps the top one each time. A yielded YieldInstruction
		/// goes to the engine, a yielded IEnumerator is pushed and run to its end, and any other
		/// value waits one frame. Example: A yields B and B yields a wait. The stack is [A, B] and
		/// the wait is handed out. A resumes only after B's MoveNext returns false and B is popped.
		/// </summary>
		private IEnumerator UpdateEnumeratorCoroutine()
		{
			var currentEnumerators = new Stack<IEnumerator>();
			currentEnumerators.Push(initialEnumerator);

			while (currentEnumerators.Count > 0)
			{
				IEnumerator currentEnumerator = currentEnumerators.Peek();
				bool moveNext = currentEnumerator.MoveNext();

				if (moveNext)
				{
					var nextObject = currentEnumerator.Current;
					YieldInstruction nextYieldInstruction = nextObject as YieldInstruction;
					
					var nextEnumerator = nextObject as IEnumerator;

					if (nextYieldInstruction != null)
					{
						//if the next object is a yield instruction, we want to yield that until we finish
						yield return nextYieldInstruction;
					}
					else if (nextEnumerator != null)
					{
						//otherwise, if the next object is an enumerator we want to go ahead and finish first
						currentEnumerators.Push(nextEnumerator);
					}
					else
					{
						//otherwise, we want to simply wait for the next frame
						yield return null;
					}
				}
				else
				{
					currentEnumerators.Pop();
				}
			}

			// Reached only once every enumerator on the stack has ended, not when the coroutine is
			// stopped from outside.
			OnComplete();
		}

		public override void Dispose()
		{
			if (IsExecuting)
			{
				Cancel();
			}

			base.Dispose();
		}

		public static CoroutineExecutor Create(IEnumerator enumerator, CoroutineExecutor.Callbacks callbacks)
		{
			var executor = ScriptableObject.CreateInstance<CoroutineExecutor>();
			executor.callbacks = callbacks;
			executor.initialEnumerator = enumerator;

			return executor;
		}

		public new class Callbacks : BaseExecutor<CoroutineExecutor>.Callbacks
		{
			public Callbacks()
			{

			}
		}
	}
}
