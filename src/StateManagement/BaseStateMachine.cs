/*
 * Core of the state machines. A non-generic base holds the log categories and builds machines
 * through TypeHelper, and a generic base keeps the current state, a queue of requested states and
 * timing for the current state. Requests are only queued; UpdatePendingStates, called from a
 * subclass's Update, applies the whole queue in order and calls ExitState, EnterState and
 * onStateChanged for each step. Replacing the current state through its setter hands the old state
 * to DisposeOfState, so subclasses decide what disposal means. Create constructs the machine type
 * and then runs Setup with the initial state.
 */
using System;
using System.Diagnostics;
using Lanvivia.Collections.Generic;
using Lanvivia.Timing;
using UnityObject = UnityEngine.Object;

namespace Lanvivia.StateManagement
{
	public abstract class BaseStateMachine : IStateMachine
	{
		protected static readonly string logCategory = typeof(BaseStateMachine).FullName;
		protected string[] ownerLogCategories;

		protected BaseStateMachine()
		{
		}

		/// <summary>
		/// These methods are Conditional, so calls to them are removed from builds that do not
		/// define ENABLE_DEBUG_LOG.
		/// </summary>
		[Conditional("ENABLE_DEBUG_LOG")]
		protected static void DebugLog(string[] ownerLogCategories, string message)
		{
			foreach (string ownerLogCategory in ownerLogCategories)
			{
			}
		}

		[Conditional("ENABLE_DEBUG_LOG")]
		protected void DebugLog(string message)
		{
		}

		[Conditional("ENABLE_DEBUG_LOG")]
		protected static void DebugLogWarning(string[] ownerLogCategories, string message)
		{
			foreach (string ownerLogCategory in ownerLogCategories)
			{
			}
		}

		[Conditional("ENABLE_DEBUG_LOG")]
		protected void DebugLogWarning(string message)
		{
		}

		[Conditional("ENABLE_DEBUG_LOG")]
		protected static void DebugLogError(string[] ownerLogCategories, string message)
		{
			foreach (string ownerLogCategory in ownerLogCategories)
			{
			}
		}

		[Conditional("ENABLE_DEBUG_LOG")]
		protected void DebugLogError(string message)
		{
		}


		protected virtual void Setup(string[] ownerLogCategories)
		{
			this.ownerLogCategories = ownerLogCategories;
		}


		/// <summary>
		/// Builds the machine with TypeHelper's reflective constructor call, so Setup has to follow
		/// before the machine is used.
		/// </summary>
		protected static TStateMachine Create<TStateMachine>() where TStateMachine : BaseStateMachine
		{
			return Helper.TypeHelper.InvokeConstructor<TStateMachine>();
		}


		protected static TStateMachine Create<TStateMachine>(string[] ownerLogCategories) where TStateMachine : BaseStateMachine
		{
			TStateMachine stateMachine = Create<TStateMachine>();
			stateMachine.Setup(ownerLogCategories);
			return stateMachine;
		}

		public virtual void Dispose()
		{
		}
	}


	public abstract class BaseStateMachine<TState> : BaseStateMachine, IStateMachine<TState>
	{
		private MonotonicTime stateStartTime;

		private TState internalCurrentState;

		public event Action<TState, TState> onStateChanged;


		public TState currentState
		{
			get { return internalCurrentState; }
			// Disposes the outgoing state before storing the new one. For reference types the
			// first assignment sees null and disposes nothing. For value types such as enums the
			// check is always true, so DisposeOfState is still called.
			protected set
			{
				if (internalCurrentState != null)
				{
					DisposeOfState(internalCurrentState);
				}
				internalCurrentState = value;
			}
		}

		protected List<TState> pendingStates = new List<TState>();


		public bool hasPendingState => pendingStates.Count > 0;


		public TimeSpan timeCurrentInState => MonotonicTime.now.TimeSince(stateStartTime);


		/// <summary>
		/// EnterState resets this to 0, and UpdatePendingStates counts it up only on calls where no
		/// transition happened.
		/// </summary>
		public int numFramesInState { get; private set; }


		protected TState firstPendingState => pendingStates[0];


		/// <summary>
		/// Callers must check hasPendingState first, because an empty queue gives index -1.
		/// </summary>
		protected TState lastPendingState
		{
			get
			{
				int numPendingStates = pendingStates.Count;
				int lastPendingStateIndex = numPendingStates - 1;
				return pendingStates[lastPendingStateIndex];
			}
		}


		/// <summary>
		/// EnterState runs before the state is stored, so an overridden EnterState (such as
		/// ClassStateMachine's call to Enter) acts on the initial state with no previous state
		/// exited and no onStateChanged raised.
		/// </summary>
		protected virtual void Setup(string[] ownerLogCategories, TState initialState)
		{
			Setup(ownerLogCategories);
			EnterState(initialState);
			stateStartTime = MonotonicTime.now;
			currentState = initialState;
		}


		/// <summary>
		/// The listener is added after the initial state is set, so it is never told about the
		/// initial state.
		/// </summary>
		protected virtual void Setup(string[] ownerLogCategories, TState initialState, Action<TState, TState> onStateChanged)
		{
			Setup(ownerLogCategories, initialState);
			this.onStateChanged += onStateChanged;
		}


		/// <summary>
		/// Queued states that were never entered are disposed too, then the current one. The queue
		/// is null afterwards, so the machine can't take requests after this.
		/// </summary>
		public override void Dispose()
		{
			foreach (TState pendingState in pendingStates)
			{
				DisposeOfState(pendingState);
			}

			pendingStates = null;

			DisposeOfState(currentState);

			// Cleared past the setter, which would dispose the state a second time.
			internalCurrentState = default(TState);

			base.Dispose();
		}


		protected static TStateMachine Create<TStateMachine>(string[] ownerLogCategories, TState initialState)
			where TStateMachine : BaseStateMachine<TState>
		{
			TStateMachine stateMachine = Create<TStateMachine>();
			stateMachine.Setup(ownerLogCategories, initialState);
			return stateMachine;
		}


		protected static TStateMachine Create<TStateMachine>(string[] ownerLogCategories, TState initialState, Action<TState, TState> onStateChanged)
			where TStateMachine : BaseStateMachine<TState>
		{
			TStateMachine stateMachine = Create<TStateMachine>();
			stateMachine.Setup(ownerLogCategories, initialState, onStateChanged);
			return stateMachine;
		}


		protected virtual void EnterState(TState stateToEnter)
		{
			numFramesInState = 0;
			stateStartTime = MonotonicTime.now;
		}


		/// <summary>
		/// Example: with current A and queue [B, C], it exits A, enters B, raises (A, B) and stores
		/// B, which disposes A. It then exits B, enters C, raises (B, C) and stores C, which
		/// disposes B. Finally it clears the queue and returns C.
		/// </summary>
		protected TState UpdatePendingStates()
		{
			if (hasPendingState)
			{
				foreach (var pendingState in pendingStates)
				{
					ExitState(currentState);
					EnterState(pendingState);

					if (onStateChanged != null)
					{
						// Raised before the assignment, so handlers still see the old state as
						// currentState, and that state has not yet been disposed.
						onStateChanged(currentState, pendingState);
					}

					currentState = pendingState;
				}
				pendingStates.Clear();
			}
			else
			{
				++numFramesInState;
			}
			
			return currentState;
		}


		protected abstract void DisposeOfState(TState state);


		protected virtual void ExitState(TState stateToExit)
		{
		}


		/// <summary>
		/// Queues the state unconditionally, skipping any checks that a RequestState override adds.
		/// </summary>
		protected void ForceStateChange(TState newState)
		{
			pendingStates.Add(newState);
		}


		public virtual void RequestState(TState newState)
		{
			ForceStateChange(newState);
		}


		public abstract TState Update();


		public abstract void RenderGui();
	}
}
