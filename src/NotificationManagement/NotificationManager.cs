/*
 * Typed publish-subscribe hub: listeners register triggers for a notification type, and triggering
 * a notification runs every trigger registered under its type, highest priority first. Two maps
 * are kept in step: triggerMapsByNotificationType holds one TriggerMap per type with its
 * priority-sorted triggers, and listenerMapByListener records which types each listener joined, so
 * StopListener can remove a listener everywhere without scanning every type. Empty TriggerMaps and
 * ListenerMaps are dropped as their last entry goes. Both maps are created in Awake, so nothing
 * may be called before it.
 */
using System;
using System.Diagnostics;

using UnityEngine;

using Lanvivia.Collections.Generic;

namespace Lanvivia.NotificationManagement
{
    public class NotificationManager : BaseManager, IListenAndNotify
    {
        /// <summary>
        /// Holds the triggers for one notification type twice: keyed by listener for removal, and
        /// in a list kept sorted by descending priority for dispatch.
        /// </summary>
        private class TriggerMap
        {
            private class PriorityHighToLowComparer : System.Collections.Generic.IComparer<INotificationTrigger>
            {
                public int Compare(INotificationTrigger trigger1, INotificationTrigger trigger2)
                {
                    int priorityTrigger1 = trigger1.priority;
                    int priorityTrigger2 = trigger2.priority;

                    // Negative when trigger1 has the higher priority, so it sorts first:
                    // priorities 5 and 2 give 2 - 5 = -3, putting 5 ahead of 2.
                    return (priorityTrigger2 - priorityTrigger1);  // Returns positive if trigger2 has a higher priority than trigger1
                }
            }

            private static PriorityHighToLowComparer priorityComparer = new PriorityHighToLowComparer();

            private DeferredDictionary<INotificationListener, INotificationTrigger> triggersByListener = new DeferredDictionary<INotificationListener, INotificationTrigger>();
            private DeferredList<INotificationTrigger> sortedTriggers = new DeferredList<INotificationTrigger>();

            public Type notificationType { get; private set; }
            public int numListeners { get { return triggersByListener.Count; } }

            public TriggerMap(Type notificationType)
            {
                this.notificationType = notificationType;
            }

            private int CalculateTriggerInsertionIndex(List<INotificationTrigger> triggers, INotificationTrigger triggerToInsert)
            {
                // A negative BinarySearch result is the complement of the insertion point;
                // inserting priority 3 into [5, 2] yields ~1, so it goes to index 1, giving [5, 3,
                // 2]. When an equal priority exists, the new trigger goes at the found index,
                // among its equals.
                int index = triggers.BinarySearch(triggerToInsert, priorityComparer);
                if(index < 0)
                {
                    return ~index;
                }

                return index;
            }

            /// <summary>
            /// Calls are compiled only when ENABLE_VALIDATION is defined; it throws when the
            /// listener's presence does not match expectListener.
            /// </summary>
            [Conditional("ENABLE_VALIDATION")]
            public void ValidateListener(INotificationListener listener, bool expectListener)
            {
                bool isListenerPresent = triggersByListener.ContainsKey(listener);
                if(isListenerPresent != expectListener)
                {
                    throw new InvalidOperationException("Listener mismatch in " + this + " (expectedListener=" + expectListener + ", listenerPresent=" + isListenerPresent + ", listener=" + listener + ")");
                }
            }

            public void Add(INotificationListener listener, INotificationTrigger trigger)
            {
                // The listener is the key, so each TriggerMap holds one trigger per listener; the
                // insertion-index callback keeps sortedTriggers in priority order.
                triggersByListener.Add(listener, trigger);
                sortedTriggers.Insert(trigger, CalculateTriggerInsertionIndex);
            }

            public void Remove(INotificationListener listener)
            {
                // The trigger is fetched through the listener before that entry is removed,
                // because the sorted list is cleared by trigger, not by listener.
                INotificationTrigger trigger = triggersByListener[listener];
                triggersByListener.Remove(listener);
                sortedTriggers.Remove(trigger);
            }

            private INotificationListener GetListener(INotificationTrigger trigger)
            {
                var listeners = triggersByListener.Keys;
                foreach(INotificationListener currentListener in listeners)
                {
                    INotificationTrigger currentTrigger = triggersByListener[currentListener];
                    if(object.ReferenceEquals(currentTrigger, trigger))
                    {
                        return currentListener;
                    }
                }

                throw new ArgumentOutOfRangeException("trigger", "Cannot find the specified trigger.");
            }

            public void Trigger(INotification notification)
            {
                // Acquire the collection because trigger actions may end up triggering other notifications
                // and may end up modifying the collection (which would break iteration)
                sortedTriggers.Acquire();

                try
                {
                    UnityEngine.Debug.Log("1111 Notification enum call");
                    foreach(INotificationTrigger trigger in sortedTriggers)
                    {
                        // Each trigger receives the same notification object in sorted order; one
                        // that throws stops the rest for this notification.
                        trigger.Invoke(notification);
                    }
                }
                finally
                {
                    // Must pair with the Acquire above so the list is released for later changes,
                    // even when a trigger throws.
                    sortedTriggers.Release();
                }
            }

            public override string ToString()
            {
                return Lanvivia.Helper.TypeHelper.GetStringForSerialisableData(this);
            }
        }

        /// <summary>
        /// Set of notification types one listener has joined; StopListener walks it to find every
        /// TriggerMap holding that listener.
        /// </summary>
        private class ListenerMap
        {
            private HashSet<Type> notificationTypes = new HashSet<Type>();

            public int numNotificationTypes { get { return notificationTypes.Count; } }

            public ListenerMap()
            {
            }

            public bool Contains(Type notificationType)
            {
                return notificationTypes.Contains(notificationType);
            }

            public void Add(Type notificationType)
            {
                notificationTypes.Add(notificationType);
            }

            public void Remove(Type notificationType)
            {
                notificationTypes.Remove(notificationType);
            }

            /// <summary>
            /// StopListener's callback edits only TriggerMaps, so this set is not changed while it
            /// is being walked.
            /// </summary>
            public void Invoke(Action<Type> onListener)
            {
                foreach(var notificationType in notificationTypes)
                {
                    onListener(notificationType);
                }
            }
        }

        public static readonly string logCategory = typeof(NotificationManager).FullName;

        // A collection of triggers (and corresponding parameters) invoked when a particular notification is triggered
        // These triggers are the saved references to OnNotificationXyz(..) methods on the listener that will be invoked
        private DeferredDictionary<Type, TriggerMap> triggerMapsByNotificationType;

        // A collection of which listeners are registered to which notification types
        // This is used so that 'Stop Listening' can easily remove all listener entries from the other collections
        private DeferredDictionary<INotificationListener, ListenerMap> listenerMapByListener;

        public NotificationManager() : base()
        {
        }

        public override void Awake()
        {
            base.Awake();

            triggerMapsByNotificationType = new DeferredDictionary<Type, TriggerMap>();
            listenerMapByListener = new DeferredDictionary<INotificationListener, ListenerMap>();
        }

        /// <summary>
        /// Compiled only with ENABLE_VALIDATION; throws when whether the listener's ListenerMap
        /// contains the type differs from expectListenerMap.
        /// </summary>
        [Conditional("ENABLE_VALIDATION")]
        private void ValidateMaps(Type notificationType, INotificationListener listener, bool expectMap, bool expectListenerMap)
        {
            TriggerMap foundMap;
            if(triggerMapsByNotificationType.TryGetValue(notificationType, out foundMap))
            {
            }

            bool foundListenerMap = false;
            ListenerMap listenerMap;
            if(listenerMapByListener.TryGetValue(listener, out listenerMap))
            {
                foundListenerMap = listenerMap.Contains(notificationType);
            }

            if(foundListenerMap != expectListenerMap)
            {
                throw new InvalidOperationException("Map validation failed");
            }
        }

        /// <summary>
        /// Compiled only with ENABLE_VALIDATION; throws while the listener still has a ListenerMap.
        /// </summary>
        [Conditional("ENABLE_VALIDATION")]
        private void ValidateListenerRemoval(INotificationListener listener)
        {
            if(listenerMapByListener.ContainsKey(listener))
            {
                throw new InvalidOperationException("Listener " + listener + " is still present in listener-map");
            }

            var triggerMaps = triggerMapsByNotificationType.Values;
            foreach(var triggerMap in triggerMaps)
            {
            }
        }

        /// <summary>
        /// Removes the associated closure from the TriggerMap collection (used in triggerMapsByNotificationType)
        /// and removes the TriggerMap if there are no listeners remaining
        /// </summary>
        /// <param name="notificationType"></param>
        /// <param name="listener"></param>
        private void RemoveListenerFromMap(Type notificationType, INotificationListener listener)
        {
            // The lookup assumes the listener is registered for this type; callers reach here only
            // after checking through IsListening or the listener's own ListenerMap.
            TriggerMap triggerMap = triggerMapsByNotificationType[notificationType];
            triggerMap.Remove(listener);

            if(triggerMap.numListeners == 0)
            {
                triggerMapsByNotificationType.Remove(notificationType);
            }
        }

        /// <summary>
        /// Removes the listener entry from the ListenerMap
        /// </summary>
        /// <param name="notificationType"></param>
        /// <param name="listener"></param>
        private void RemoveListenerFromListenerMap(Type notificationType, INotificationListener listener)
        {
            // Runs after the TriggerMap side is updated; dropping an emptied ListenerMap makes
            // IsListening false for every type.
            ListenerMap listenerMap = listenerMapByListener[listener];
            listenerMap.Remove(notificationType);

            if(listenerMap.numNotificationTypes == 0)
            {
                listenerMapByListener.Remove(listener);
            }
        }
        
        /// <summary>
        /// Creates the TriggerMap for the type on first use, then records the type in the
        /// listener's ListenerMap so both maps agree. The key is typeof(TNotification), the
        /// compile-time type argument, so the trigger fires only for notifications triggered under
        /// exactly that type. A null listener throws ArgumentException; the trigger is not checked.
        /// </summary>
        public void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger) where TNotification : INotification
        {
            if(listener == null)
            {
                throw new ArgumentException("Specified notificationListener cannot be null");
            }

            Type notificationType = typeof(TNotification);

            TriggerMap triggerMap;
            if(!triggerMapsByNotificationType.TryGetValue(notificationType, out triggerMap))
            {
                triggerMap = new TriggerMap(notificationType);
                triggerMapsByNotificationType.Add(notificationType, triggerMap);
            }

            triggerMap.Add(listener, trigger);
            
            ListenerMap listenerMap;
            if(!listenerMapByListener.TryGetValue(listener, out listenerMap))
            {
                listenerMap = new ListenerMap();
                listenerMapByListener.Add(listener, listenerMap);
            }

            listenerMap.Add(notificationType);
        }

        /// <summary>
        /// Wraps the action in a NotificationTriggerAction at the default priority 0.
        /// </summary>
        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action) where TNotification : INotification
        {
            var trigger = new NotificationTriggerAction<TNotification>(action);
            Listen(listener, trigger);
        }

        public void StopListener(INotificationListener listener)
        {
            if(listener == null)
            {
                throw new ArgumentException("Specified notificationListener cannot be null");
            }

            ListenerMap listenerMap;
            if(listenerMapByListener.TryGetValue(listener, out listenerMap))
            {
                // Removes the listener from each joined type's TriggerMap, dropping maps left
                // empty; the ListenerMap itself is then removed in one step rather than type by
                // type.
                Action<Type> onListener = (notificationType) =>
                {
                    RemoveListenerFromMap(notificationType, listener);
                };

                listenerMap.Invoke(onListener);

                listenerMapByListener.Remove(listener);
            }
        }

        /// <summary>
        /// Runs the action only for notifications that pass the predicate; both take the same type.
        /// </summary>
        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action, Predicate<TNotification> predicate) where TNotification : INotification
        {
            var trigger = new NotificationTriggerPredicate<TNotification, TNotification>(action, predicate);
            Listen(listener, trigger);
        }

        /// <summary>
        /// The predicate may take a base type of the action's type; the trigger is registered under
        /// TActionNotification, the action's type.
        /// </summary>
        public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate)
                                                                        where TActionNotification : TPredicateNotification
                                                                        where TPredicateNotification : INotification
        {
            var trigger = new NotificationTriggerPredicate<TActionNotification, TPredicateNotification>(action, predicate);
            Listen(listener, trigger);
        }
        
        public bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            Type notificationType = typeof(TNotification);

            ListenerMap listenerMap;
            // False for an unknown listener as well as for a known listener that has not joined
            // this type.
            return (listenerMapByListener.TryGetValue(listener, out listenerMap) && listenerMap.Contains(notificationType));
        }
        
        public void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            if(listener == null)
            {
                throw new ArgumentException("Specified notificationListener cannot be null");
            }

            Type notificationType = typeof(TNotification);
            // A listener that has not joined this type is ignored, so stopping twice does nothing.
            if(IsListening<TNotification>(listener))
            {
                RemoveListenerFromMap(notificationType, listener);
                RemoveListenerFromListenerMap(notificationType, listener);
            }
        }
        
        public void Trigger(INotification triggerNotification)
        {
            // Dispatch uses the exact runtime type, so a notification of a type derived from the
            // one a listener joined does not reach that listener through this overload.
            Type notificationType = triggerNotification.GetType();
            Trigger(notificationType, triggerNotification);
        }

        /// <summary>
        /// Lets the caller choose the key, such as triggering a derived notification under its base
        /// type; each trigger then casts the notification to its own type, which must succeed.
        /// Nothing happens when no TriggerMap exists for the type.
        /// </summary>
        public void Trigger(Type notificationType, INotification triggerNotification)
        {
            TriggerMap triggerMap;
            if(triggerMapsByNotificationType.TryGetValue(notificationType, out triggerMap))
            {
                triggerMap.Trigger(triggerNotification);
            }
        }
    }
}
