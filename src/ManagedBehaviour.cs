/*
 * Unity behaviour that binds to one manager and exposes that manager's notification operations on
 * itself. OnInitialise stores the owning manager. Every listen, stop, query and trigger call, and
 * the Initialiser property, is then forwarded through that manager, so none of them work before
 * registration or after shutdown. OnShutdown, reached directly or through Dispose, removes this
 * object's listeners, passes it to HierarchyHelper.Destroy, and then drops the manager reference.
 */
using UnityEngine;
using Lanvivia.Execution;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <typeparam name="TManager"> Manager Class Type </typeparam>
    public class ManagedBehaviour<TManager> : UnityBehaviour, IManaged<TManager> where TManager : Manager
    {
        #region Properties (3)

        /// <summary> Get this managers creator </summary>
        public TManager Manager { get; private set; }

        /// <summary> Get this managers creator </summary>
        public Initialiser Initialiser
        {
            // Read through Manager on each access rather than cached, so it fails with a null
            // dereference until OnInitialise has run and again once OnShutdown clears Manager.
            get { return this.Manager.Initialiser; }
        }

        #endregion Properties

        #region Methods (14)

        // Public Methods (11) 

        /// <summary> Check if this listener is listening for a notification type </summary>
        public bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            return Manager.IsListening<TNotification>(listener);
        }

        /// <summary> Stop receiving notifications with this listener</summary>
        public void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            Manager.StopListener<TNotification>(listener);
        }

        public void Listen<TNotification>(INotificationListener listener, System.Action<TNotification> action, System.Predicate<TNotification> predicate) where TNotification : INotification
        {
            Manager.Listen<TNotification>(listener, action, predicate);
        }

        /// <summary>
        /// The action's notification type must derive from the predicate's, so one predicate
        /// written against a base notification type can filter an action that takes a more specific
        /// one.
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
        public virtual void OnInitialise(TManager ownerManager)
        {
            // Registration is one-shot: a second OnInitialise on the same instance throws, even
            // with the same manager, and only OnShutdown, which nulls Manager, allows registering
            // again.
            if (Manager != null)
            {
                throw new System.InvalidOperationException("Object has already been registered with a manager");
            }
            Manager = ownerManager;
        }

        /// <summary> Required for garbage collection. </summary>
        public virtual void OnShutdown()
        {
            // Listeners are removed before Manager is cleared, because StopListener reaches the
            // notification system through Manager.
            StopListener(this);
            HierarchyHelper.Destroy(this);
            Manager = null;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void Dispose()
        {
            // Dispose needs a registered manager, because OnShutdown is called here without a null
            // check and its StopListener call goes through Manager.
            OnShutdown();
        }

        #endregion Methods
    }

}
