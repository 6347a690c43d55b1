/*
 * Two empty interfaces for disposable state machines, one generic over a state type.
 */
using System;

namespace Lanvivia.StateManagement
{
	public interface IStateMachine : IDisposable
	{
	}

	public interface IStateMachine<TState> : IStateMachine
	{
	}
}
