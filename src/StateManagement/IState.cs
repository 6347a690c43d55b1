using System;

namespace Lanvivia.StateManagement
{
	/// <summary>
	/// A state of a class state machine: entered, updated until it returns the next state, exited
	/// and disposed by the machine.
	/// </summary>
	public interface IState : IDisposable
	{
		bool canBeInterruptedExternally { get; }

		void Enter();

		void Exit();

		/// <summary>
		/// The state to move to next, or null to stay.
		/// </summary>
		IState Update();

		void RenderGui();
	}
}
