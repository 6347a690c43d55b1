using UnityEngine;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <typeparam name="TManager"> Manager Class Type </typeparam>
    public class ManagedScriptableObject<TManager> : UnityScriptableObject, IManaged<TManager> where TManager : Manager
    {
        #region Properties (3)

        /// <summary> Get this managers creator </summary>
        public TManager Manager { get; private set; }

        /// <summary> Get this managers creator </summary>
        public Initialiser Initialiser
        {
            // Reads through Manager, so using this before OnInitialise or after OnShutdown throws
            // a null reference.
            get { return this.Manager.Initialiser; }
        }

        #endregion Properties

        #region Methods (14)

        // Public Methods (11) 

        /// <summary> Check if this listener is listening for a notification type </summary>
        public bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            return Manager.IsListening<TNotification> ( listener );
        }

        /// <summary> Stop receiving notifications with this listener</summary>
        public void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            Manager.StopListener<TNotification> ( listener );
        }

        /// <summary>
        /// All notification calls forward to the owning manager and need a registered manager.
        /// </summary>
        public void Listen<TNotification>(INotificationListener listener, System.Action<TNotification> action, System.Predicate<TNotification> predicate) where TNotification : INotification
        {
            Manager.Listen<TNotification>(listener, action, predicate);
        }

        /// <summary>
        /// The predicate can test the base type while the action receives the derived
        /// TActionNotification.
        /// </summary>
        public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, System.Action<TActionNotification> action, System.Predicate<TPredicateNotification> predicate) where TActionNotification : TPredicateNotification where TPredicateNotification : INotification
        {
            Manager.Listen(listener, action, predicate);
        }

        public void Listen<TNotification>(INotificationListener listener, System.Action<TNotification> action) where TNotification : INotification
        {
            Manager.Listen(listener, action);
        }

        public void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger) where TNotification : INotification
        {
            Manager.Listen(listener, trigger);
        }

        public void StopListener(INotificationListener listener)
        {
            Manager.StopListener(listener);
        }

        public void Trigger(INotification notification)
        {
            Manager.Trigger(notification);
        }

        /// <summary> Required by Garbage collection </summary>
        public void OnInitialise(TManager ownerManager)
        {
            // Only a first registration is accepted. Any later call throws until OnShutdown clears
            // Manager.
            if (Manager == null)
            {
                Manager = ownerManager;
            }
            else
            {
                throw new System.InvalidOperationException("Object has already been registered with a manager");
            }
        }

        /// <summary> Required for garbage collection. </summary>
        public void OnShutdown()
        {
            // StopListener forwards through Manager, so it must run before Manager is cleared.
            StopListener(this);
            Manager = null;
        }

        /// <summary>
        /// Listeners are removed through the manager before the base disposal runs; without a
        /// manager (never registered, or already shut down) only the base disposal runs.
        /// </summary>
        public override void Dispose()
        {
            if (Manager != null)
            {
                OnShutdown();
            }
            base.Dispose();
        }

        #endregion Methods
    }
}
