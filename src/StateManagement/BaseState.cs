/*
 * Base for class-based states. It records when Enter was last called and reports the time elapsed
 * since then, and it leaves Update, RenderGui and Dispose to subclasses.
 */
using Lanvivia.Helper;
using Lanvivia.Timing;

namespace Lanvivia.StateManagement
{
	public abstract class BaseState : IState
	{
		protected MonotonicTime stateEntryTime { get; set; }


		/// <summary>
		/// True by default; ClassStateMachine checks this before it queues requests made from
		/// outside.
		/// </summary>
		public virtual bool canBeInterruptedExternally => true;


		public System.TimeSpan timeInState => MonotonicTime.now.TimeSince(stateEntryTime);


		public virtual void Enter()
		{
			stateEntryTime = MonotonicTime.now;
		}


		public virtual void Exit()
		{
		}

		public abstract IState Update();


		public abstract void RenderGui();


		public override string ToString()
		{
			return TypeHelper.GetDebugString(this);
		}

		public abstract void Dispose();
	}
}
