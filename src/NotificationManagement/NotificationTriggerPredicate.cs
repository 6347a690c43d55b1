/*
 * Trigger that runs its action only when a predicate accepts the notification; the predicate may
 * take a base type of the action's type, as the constraint TActionNotification :
 * TPredicateNotification allows.
 */
using System;

namespace Lanvivia.NotificationManagement
{
    public class NotificationTriggerPredicate<TActionNotification, TPredicateNotification> : NotificationTriggerAction<TActionNotification>
                                                                                            where TActionNotification : TPredicateNotification
                                                                                            where TPredicateNotification : INotification
    {
        private Predicate<TPredicateNotification> predicate;

        public NotificationTriggerPredicate(Action<TActionNotification> action, Predicate<TPredicateNotification> predicate, int priority = 0) : base(action, priority)
        {
            this.predicate = predicate;
        }

        public override void Invoke(INotification notification)
        {
            // The notification is cast to the predicate type first and, if accepted, cast again to
            // the action type in the base Invoke.
            TPredicateNotification predicateNotification = (TPredicateNotification)notification;

            bool matchesPredicate = predicate(predicateNotification);
            if(matchesPredicate)
            {
                base.Invoke(notification);
            }
        }
    }
}
