/*
 * Abstract manager base that gives every manager the listen, stop, query and trigger operations of
 * the notification system. Each call is forwarded to the NotificationManager obtained from
 * Initialiser at the moment of the call, so the manager keeps no notification state of its own. On
 * shutdown it removes the listeners registered under itself before the base shutdown runs.
 */
using System;
using Lanvivia.Execution;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    public abstract class Manager : BaseManager, IListenAndNotify
    {
        #region Constructors (1)

        /// <summary> To build an Application Manager </summary>
        protected Manager ()
        {
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary> Notification Manager </summary>
        NotificationManager notificationManager
        {
            // Looked up fresh on every call, so every notification operation depends on
            // Initialiser and its NotificationManager being available at that moment.
            get { return Initialiser.NotificationManager; }
        }

        #endregion Properties

        #region Methods (12)

        // Public Methods (11)

        /// <summary> Check if this listener is listening for a notification type </summary>
        public bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            return notificationManager.IsListening<TNotification> ( listener );
        }

        /// <summary> Stop receiving notifications with this listener</summary>
        public void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            notificationManager.StopListener<TNotification> ( listener );
        }

        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action, Predicate<TNotification> predicate) where TNotification : INotification
        {
            notificationManager.Listen<TNotification>(listener, action, predicate);
        }

        /// <summary>
        /// Lets a predicate typed against a base notification filter an action that takes a derived
        /// one, since TActionNotification must inherit from TPredicateNotification.
        /// </summary>
        public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate) where TActionNotification : TPredicateNotification where TPredicateNotification : INotification
        {
            notificationManager.Listen(listener, action, predicate);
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

        // Protected Methods (1)

        protected override void OnShutdown ()
        {
            // Removes the listeners this manager registered as itself before the base shutdown
            // runs; a subclass overriding OnShutdown has to call this base to keep that cleanup.
            StopListener ( this );
            base.OnShutdown ();
        }

        #endregion Methods
    }
}
