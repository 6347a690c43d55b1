/*
 * State machine whose states are plain values such as enum members, with the behaviour supplied by
 * subscribers. Each Update applies the queued states and passes the resulting state to onUpdate,
 * and RenderGui passes the current state to onRenderGui. RequestState is not overridden, so
 * requests are always queued, and state values need no disposal.
 */
using System;

namespace Lanvivia.StateManagement
{
	public class EnumStateMachine<TStateEnum> : BaseStateMachine<TStateEnum>
	{
		public event Action<TStateEnum> onUpdate;
		public event Action<TStateEnum> onRenderGui;


		public override TStateEnum Update()
		{
			// Transitions are applied first, so onUpdate sees the state after any queued changes.
			TStateEnum updatedState = UpdatePendingStates();

			if(onUpdate != null)
			{
				onUpdate(updatedState);
			}

			return updatedState;
		}


		public override void RenderGui()
		{
			if(onRenderGui != null)
			{
				onRenderGui(currentState);
			}
		}

		/// <summary>
		/// Values hold nothing to release. This also absorbs the setter's call, which happens on
		/// every state change for value types.
		/// </summary>
		protected override void DisposeOfState(TStateEnum state)
		{
		}

		public static EnumStateMachine<TStateEnum> Create(string[] ownerLogCategories, TStateEnum initialState)
		{
			return Create<EnumStateMachine<TStateEnum>>(ownerLogCategories, initialState);
		}

		public static EnumStateMachine<TStateEnum> Create(string ownerLogCategory, TStateEnum initialState)
		{
			string[] ownerLogCategories = { ownerLogCategory };
			return Create(ownerLogCategories, initialState);
		}

		/// <summary>
		/// These overloads pass an empty category array.
		/// </summary>
		public static EnumStateMachine<TStateEnum> Create(NeonPlay.IDebugLogType logObject, TStateEnum initialState)
		{
			string[] ownerLogCategories = {};
			return Create(ownerLogCategories, initialState);
		}

		public static EnumStateMachine<TStateEnum> Create(string[] ownerLogCategories, TStateEnum initialState, Action<TStateEnum, TStateEnum> onStateChanged)
		{
			return Create<EnumStateMachine<TStateEnum>>(ownerLogCategories, initialState, onStateChanged);
		}

		public static EnumStateMachine<TStateEnum> Create(string ownerLogCategory, TStateEnum initialState, Action<TStateEnum, TStateEnum> onStateChanged)
		{
			string[] ownerLogCategories = { ownerLogCategory };
			return Create(ownerLogCategories, initialState, onStateChanged);
		}

		public static EnumStateMachine<TStateEnum> Create(NeonPlay.IDebugLogType logObject, TStateEnum initialState, Action<TStateEnum, TStateEnum> onStateChanged)
		{
			string[] ownerLogCategories = {};
			return Create(ownerLogCategories, initialState, onStateChanged);
		}
	}
}
