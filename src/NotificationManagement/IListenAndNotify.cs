/*
 * Combines listening and triggering in one object. The listener argument on each method is the
 * owner that registrations are kept under, so StopListener with that owner ends them, either for
 * one notification type or, in the non-generic overload, for every type.
 */
using System;

namespace Lanvivia.NotificationManagement
{
    /// <summary>
    /// Listens and triggers on a notification manager, passing itself as the listener where it
    /// listens for its own handlers.
    /// </summary>
    public interface IListenAndNotify : INotificationListener, INotifier
    {
        bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification;

        void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification;

        void Listen<TNotification>(INotificationListener listener, Action<TNotification> action, Predicate<TNotification> predicate) where TNotification : INotification;

        /// <summary>
        /// TActionNotification must derive from TPredicateNotification, so a predicate written for
        /// a base type can filter a listener for a derived type.
        /// </summary>
        void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate) where TActionNotification : TPredicateNotification where TPredicateNotification : INotification;

        void Listen<TNotification>(INotificationListener listener, Action<TNotification> action) where TNotification : INotification;

        void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger) where TNotification : INotification;

        void StopListener(INotificationListener listener);
    }
}
