/*
 * Every listen, stop and trigger call is forwarded to the notification manager that Setup takes
 * from the initialiser. Create builds the instance through CreateInstance and runs Setup at once,
 * so the manager is set before the caller gets the object. The generic subclass adds a Setup
 * overload with a proxy that ends in the initialiser-only Setup.
 */
using System;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;
using Lanvivia.Pattern;

namespace Lanvivia.UnityWrapper
{
    /// <summary>
    /// A scriptable object set up with an initialiser, after which it listens and triggers through
    /// that initialiser's notification manager. Dispose removes its own listeners.
    /// </summary>
    public abstract class BaseNotificationObject : UnityScriptableObject, IListenAndNotify
    {
        /// <summary>
        /// Null for an object that was never set up; Dispose checks for that, but the forwarding
        /// members do not and throw a NullReferenceException.
        /// </summary>
        private NotificationManager notificationManager;

        /// <summary>
        /// Protected: instances come from CreateInstance, as in Create, rather than from outside
        /// calls to new.
        /// </summary>
        protected BaseNotificationObject()
        {
        }

        /// <summary>
        /// Protected and virtual: a subclass can extend it but must call this base to set the
        /// manager, and outside code reaches it through Create or the generic Setup.
        /// </summary>
        protected virtual void Setup(IInitialiser initialiser)
        {
            notificationManager = initialiser.GetManager<NotificationManager>();
        }

        /// <summary>
        /// Setup is virtual, so an override declared in TObject runs here before the object is
        /// returned.
        /// </summary>
        public static TObject Create<TObject>(IInitialiser initialiser) where TObject : BaseNotificationObject
        {
            TObject notificationObject = CreateInstance<TObject>();
            notificationObject.Setup(initialiser);

            return notificationObject;
        }

        /// <summary>
        /// The null check lets an object that was never set up be disposed without throwing; only
        /// listeners registered with this object as the listener are removed before the base
        /// disposal runs.
        /// </summary>
        public override void Dispose()
        {
            if (notificationManager != null)
            {
                StopListener(this);
            }

            base.Dispose();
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

    /// <summary>
    /// A notification object set up together with a proxy.
    /// </summary>
    public abstract class BaseNotificationObject<TProxy> : BaseNotificationObject where TProxy : IProxy
    {
        protected BaseNotificationObject()
        {
        }

        /// <summary>
        /// An override can use the proxy; this base only runs Setup with the initialiser, which
        /// sets the manager, so overrides must call it.
        /// </summary>
        public virtual void Setup(IInitialiser initialiser, TProxy proxy)
        {
            Setup(initialiser);
        }
    }
}
