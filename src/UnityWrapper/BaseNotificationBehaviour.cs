/*
 * Every listen, stop and trigger call is forwarded to the notification manager that Setup takes
 * from the initialiser, so the behaviour shares that manager's listeners with the rest of the
 * program. Setup must therefore run before any of these calls.
 */
using System;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;

namespace Lanvivia.UnityWrapper
{
    /// <summary>
    /// A behaviour in a scene or prefab that a starter sets up with Setup(initialiser), after which
    /// it listens and triggers through that initialiser's notification manager until Shutdown.
    /// </summary>
    public abstract class BaseNotificationBehaviour : UnityBehaviour, IListenAndNotify
    {
        /// <summary>
        /// Null until Setup runs; each forwarding member below dereferences it, so calling one
        /// earlier throws a NullReferenceException.
        /// </summary>
        private NotificationManager notificationManager;

        /// <summary>
        /// An override must call this base method, or the manager stays null.
        /// </summary>
        public virtual void Setup(IInitialiser initialiser)
        {
            notificationManager = initialiser.GetManager<NotificationManager>();
        }

        /// <summary>
        /// Removes only the listeners registered with this behaviour as the listener; ones
        /// registered under another listener object stay registered.
        /// </summary>
        public virtual void Shutdown()
        {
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
        /// The action's notification type must derive from the predicate's, so one predicate
        /// written for a base notification type can filter an action that takes a narrower type.
        /// </summary>
        public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate)
            where TActionNotification : TPredicateNotification
            where TPredicateNotification : INotification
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
    }
}
