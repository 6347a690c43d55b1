/*
 * Base for states that take part in notifications. The constructor takes the NotificationManager
 * from the initialiser, and every listen, stop, query and trigger call is forwarded to that one
 * manager. Concrete states are built by Create, which passes the initialiser through TypeHelper's
 * reflective constructor call. Leaving the state through Exit, or disposing it, asks the manager
 * to stop the state itself as a listener.
 */
using System;
using Lanvivia.Hierarchy;
using Lanvivia.Helper;
using Lanvivia.NotificationManagement;

namespace Lanvivia.StateManagement
{
	public abstract class BaseNotificationState : BaseState, IListenAndNotify
	{
		protected IInitialiser initialiser { get; set; }
		private NotificationManager notificationManager;

		/// <summary>
		/// Setup is virtual and runs from this constructor, so an override runs before the derived
		/// constructor's body does.
		/// </summary>
		protected BaseNotificationState(IInitialiser initialiser)
		{
			Setup(initialiser);
		}

		protected virtual void Setup(IInitialiser initialiser)
		{
			// The initialiser is dereferenced here, so a null one throws; the manager must be set
			// before any forwarding method below is used.
			notificationManager = initialiser.GetManager<NotificationManager>();
			this.initialiser = initialiser;
		}

		public static TState Create<TState>(IInitialiser initialiser) where TState : BaseNotificationState
		{
			// Packed as an argument array for TypeHelper's reflective constructor call on TState.
			object[] arguments = { initialiser };
			return TypeHelper.InvokeConstructor<TState>(arguments);
		}

		public override void Exit()
		{
			// Unregisters before base Exit runs. The non-generic StopListener overload is the one
			// chosen, because no notification type is given.
			StopListener(this);
			base.Exit();
		}

		public override void Dispose()
		{
			// Does the same unregistering without going through Exit, so a state that is disposed
			// without being exited still stops listening.
			StopListener(this);
		}

		public bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification
		{
			return notificationManager.IsListening<TNotification>(listener);
		}

		public void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification
		{
			notificationManager.StopListener<TNotification>(listener);
		}

		public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action, Predicate<TNotification> predicate) where TNotification : INotification
		{
			notificationManager.Listen<TNotification>(listener, action, predicate);
		}

		/// <summary>
		/// TActionNotification must derive from TPredicateNotification, so the predicate can test a
		/// broader type than the one the action receives.
		/// </summary>
		public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate)
			where TActionNotification : TPredicateNotification
			where TPredicateNotification : INotification
		{
			notificationManager.Listen<TActionNotification, TPredicateNotification>(listener, action, predicate);
		}

		public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action) where TNotification : INotification
		{
			notificationManager.Listen(listener, action);
		}

		public void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger) where TNotification : INotification
		{
			notificationManager.Listen(listener, trigger);
		}

		public void StopListener(INotificationListener listener)
		{
			notificationManager.StopListener(listener);
		}

		public void Trigger(INotification notification)
		{
			notificationManager.Trigger(notification);
		}
	}
}
