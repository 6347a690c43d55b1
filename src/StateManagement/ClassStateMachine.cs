/*
 * State machine whose states are IState objects; entering, exiting and disposing a state call its
 * own Enter, Exit and Dispose. Each Update applies the queued states, then runs the current
 * state's Update, and a non-null result is queued for the next Update. Requests from outside are
 * filtered by whether the current state and the last queued state can be interrupted. It can also
 * carry state changes between peers. After a state base type is registered, a state is sent as a
 * type id plus constructor arguments, with its StateSyncVarAttribute members as extra bytes, and a
 * received message is rebuilt into a state and queued.
 */
using System.Reflection;
using Lanvivia.Collections.Generic;
using Lanvivia.Helper;
using Lanvivia.Networking.PeerToPeer;
using Lanvivia.Networking.PeerToPeer.Unet;

namespace Lanvivia.StateManagement
{
	public class ClassStateMachine : BaseStateMachine<IState>
	{
		/// <summary>
		/// Used for both serialising and deserialising, so the same members, public or not, are
		/// written and read.
		/// </summary>
		const BindingFlags stateSyncVarBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private TypeImplementationHandler typeImplementationHandler;

		protected override void EnterState(IState stateToEnter)
		{
			base.EnterState(stateToEnter);
			stateToEnter.Enter();
		}


		protected override void ExitState(IState stateToExit)
		{
			base.ExitState(stateToExit);
			stateToExit.Exit();
		}


		protected override void DisposeOfState(IState stateToDispose)
		{
			stateToDispose.Dispose();
		}


		public override void RequestState(IState newState)
		{
			// A request is dropped when the current state can't be interrupted, or when the last
			// queued state can't be, so a queued uninterruptible state is never overtaken.
			// Example: with an interruptible current state and queue [X], where X can't be
			// interrupted, the request is ignored.
			if (currentState.canBeInterruptedExternally)
			{
				if (!hasPendingState || lastPendingState.canBeInterruptedExternally)
				{
					base.RequestState(newState);
				}
			}
		}


		public override IState Update()
		{
			// A state's own returned successor goes through ForceStateChange, so it skips the
			// interruptibility checks and takes effect on the next Update. The value returned is
			// therefore the state that just ran.
			IState updatedState = UpdatePendingStates();
			if (updatedState != null)
			{
				IState pendingState = updatedState.Update();
				if (pendingState != null)
				{
					ForceStateChange(pendingState);
				}
			}
			return currentState;
		}


		public override void RenderGui()
		{
			if (currentState != null)
			{
				currentState.RenderGui();
			}
		}

		public static ClassStateMachine Create(string[] ownerLogCategories, IState initialState)
		{
			return Create<ClassStateMachine>(ownerLogCategories, initialState);
		}

		public static ClassStateMachine Create(string ownerLogCategory, IState initialState)
		{
			string[] ownerLogCategories = { ownerLogCategory };
			return Create(ownerLogCategories, initialState);
		}

		/// <summary>
		/// These overloads with no category use an empty category array.
		/// </summary>
		public static ClassStateMachine Create(IState initialState)
		{
			string[] ownerLogCategories = {};
			return Create(ownerLogCategories, initialState);
		}

		public static ClassStateMachine Create(string[] ownerLogCategories, IState initialState, System.Action<IState, IState> onStateChanged)
		{
			return Create<ClassStateMachine>(ownerLogCategories, initialState, onStateChanged);
		}

		public static ClassStateMachine Create(string ownerLogCategory, IState initialState, System.Action<IState, IState> onStateChanged)
		{
			string[] ownerLogCategories = { ownerLogCategory };
			return Create(ownerLogCategories, initialState, onStateChanged);
		}

		public static ClassStateMachine Create(IState initialState, System.Action<IState, IState> onStateChanged)
		{
			string[] ownerLogCategories = {};
			return Create(ownerLogCategories, initialState, onStateChanged);
		}

		private void ApplyExtraDataToState(byte[] extraData, IState state)
		{
			IPeerToPeerDeserialiser deserialiser = new UnetDeserialiser(extraData);
			deserialiser.DeserialiseObjectAttributes<StateSyncVarAttribute>(state, stateSyncVarBindingFlags);
		}

		private byte[] CreateExtraDataForState(IState state)
		{
			UnityEngine.Networking.NetworkWriter writer = new UnityEngine.Networking.NetworkWriter();
			IPeerToPeerSerialiser serialiser = new UnetSerialiser(writer);
			serialiser.SerialiseObjectAttributes<StateSyncVarAttribute>(state, stateSyncVarBindingFlags);
			return writer.ToArray();
		}


		/// <summary>
		/// Gets the TypeHelper handler for TState. The send methods use it to turn a state's type
		/// into an id, and the receive path uses it to turn an id back into a type.
		/// </summary>
		public void RegisterForPeerToPeerStateChangeMessages<TState>() where TState : IState
		{
			typeImplementationHandler = TypeHelper.AcquireConcreteClassHandler(typeof(TState));
		}

		public void UnregisterForPeerToPeerStateChangeMessages<TState>() where TState : IState
		{
			// Clears the handler whatever TState is, so later sends and receives throw until
			// registration is done again.
			typeImplementationHandler = null;
		}

		/// <summary>
		/// The arguments array goes to the new state's constructor and is separate from the
		/// arguments the sender put in the message. The rebuilt state is queued with
		/// ForceStateChange, so a remote change is applied even when the current state can't be
		/// interrupted.
		/// </summary>
		public void HandleStateChangeMessage<TMessage>(TMessage message, object[] arguments) where TMessage : IStateChangedMessage
		{
			if(typeImplementationHandler == null)
			{
				throw new System.InvalidOperationException("Cannot handle state-change message - you need to call RegisterForPeerToPeerStateChangeMessages() first.");
			}

			uint stateId = message.stateId;
			System.Type stateType = typeImplementationHandler.GetType(stateId);

			// NonPublic lets state constructors that aren't public be used as well.
			BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.CreateInstance;

			IState state = (IState)TypeHelper.InvokeConstructor(stateType, arguments, bindingFlags);

			bool hasExtraData = message.hasExtraData;
			if(hasExtraData)
			{
				byte[] extraData = message.extraData;
				ApplyExtraDataToState(extraData, state);
			}

			ForceStateChange(state);
		}

		private void SendStateChangeMessage<TMessage>(IPeerToPeerSender sender, object[] arguments, byte[] extraData)
			where TMessage : IStateChangedMessage
		{
			// The message is constructed from the argument list, which starts with the state's
			// type id.
			TMessage message = TypeHelper.InvokeConstructor<TMessage>(arguments);

			if(extraData != null)
			{
				message.extraData = extraData;
			}

			sender.SendToAllClients(message, PeerToPeerSocket.Reliable);
		}

		public void SendStateChangeMessage<TMessage>(IPeerToPeerSender sender, IState newState, object[] extraArguments = null)
			where TMessage : IStateChangedMessage
		{
			if(typeImplementationHandler == null)
			{
				throw new System.InvalidOperationException("Cannot send state-change message - you need to call RegisterForPeerToPeerStateChangeMessages() first.");
			}

			System.Type type = newState.GetType();
			uint typeId = typeImplementationHandler.GetId(type);

			// The message's constructor arguments are the type id followed by any extra arguments;
			// the overload below puts the owner id second.
			List<object> arguments = new List<object>{ typeId };

			// Always produced, even for a state with no synced members, so every message sent this
			// way has extraData set.
			byte[] extraData = CreateExtraDataForState(newState);

			if(extraArguments != null)
			{
				arguments.AddRange(extraArguments);
			}

			SendStateChangeMessage<TMessage>(sender, arguments.ToArray(), extraData);
		}

		public void SendStateChangeMessage<TMessage>(IPeerToPeerSender sender, IState newState, IPeerToPeerInstanceId ownerId, object[] extraArguments = null)
			where TMessage : IStateChangedMessage
		{
			if(typeImplementationHandler == null)
			{
				throw new System.InvalidOperationException("Cannot send state-change message - you need to call RegisterForPeerToPeerStateChangeMessages() first.");
			}

			System.Type type = newState.GetType();
			uint typeId = typeImplementationHandler.GetId(type);

			List<object> arguments = new List<object>{ typeId, ownerId };

			byte[] extraData = CreateExtraDataForState(newState);

			if(extraArguments != null)
			{
				arguments.AddRange(extraArguments);
			}

			SendStateChangeMessage<TMessage>(sender, arguments.ToArray(), extraData);
		}
	}
}
