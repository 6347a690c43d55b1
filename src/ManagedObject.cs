using System;
using System.Runtime.CompilerServices;
using Lanvivia.Hierarchy;
using Lanvivia.UnityWrapper;
using UnityEngine;
using Lanvivia.NotificationManagement;
using Lanvivia.Execution;
using Lanvivia.Helper;

namespace Lanvivia
{
    /// <summary> A container for a managed system </summary>
    public class ManagedObject<TManager> : IManaged<TManager>, IObjectWrapperEvents where TManager : Manager
    {
        #region Properties (3)

        /// <summary> The Application this object is registered to.</summary>
        public TManager Manager { get; private set; }

        /// <summary> Get this managers creator </summary>
        public Initialiser Initialiser
        {
            get { return this.Manager.Initialiser; }
        }

        #endregion Properties

        #region Methods (5)

        // Public Methods (5) 

        /// <summary>Used to inject functionality.</summary>
        public virtual void OnInitialise(TManager ownerManager)
        {
            // A second registration throws instead of replacing the owner. OnShutdown must clear
            // Manager first.
            if (Manager != null)
            {
                throw new System.InvalidOperationException("Object has already been registered with a manager");
            }

            // The wrapper exists only from here until OnShutdown. Update registration and
            // asynchronous executors are usable only in that span.
            wrapper = new ObjectWrapper<ManagedObject<TManager>>(this);
            Manager = ownerManager;
        }

        /// <summary> Required for garbage collection. Clear everything in this method. </summary>
        public virtual void OnShutdown()
        {
            // After this the wrapper is null. Reset and IsRegisteredForUpdate tolerate that, but
            // GetAsynchronousExecutors, RegisterForUpdate and UnregisterForUpdate would throw.
            DisposableHelper.DisposeAndMakeDefault(ref wrapper);

            // StopListener forwards through Manager, so it must run before Manager is cleared.
            StopListener(this);
            Manager = null;
        }

        /// <summary>
        /// Without a manager (never registered, or already shut down) there is nothing to shut down.
        /// </summary>
        public void Dispose()
        {
            if (Manager != null)
            {
                OnShutdown();
            }
        }

        #region Updating

        /// <summary>
        /// The base update methods always throw. Subclasses that register for updates override them
        /// and must not call down to base.
        /// </summary>
        public virtual UpdateState OnUpdate()
        {
            throw new InvalidOperationException("Don't call down to this base method - it's not necessary.");
        }

        public virtual UpdateState OnLateUpdate()
        {
            throw new InvalidOperationException("Don't call down to this base method - it's not necessary.");
        }

        public virtual UpdateState OnFixedUpdate()
        {
            throw new InvalidOperationException("Don't call down to this base method - it's not necessary.");
        }

        #endregion Updating
        #region Notifications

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

        /// <summary> Perform action and predicate check on notification receive.</summary>
        public void Listen<TNotification>(INotificationListener listener, System.Action<TNotification> action, System.Predicate<TNotification> predicate) where TNotification : INotification
        {
            Manager.Listen<TNotification>(listener, action, predicate);
        }

        /// <summary> Perform action and predicate check on notification receive.\n
        ///           Allows the usage of a sent notifications that inherit from a different notification type, the notification predicate type.</summary>
        public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, System.Action<TActionNotification> action, System.Predicate<TPredicateNotification> predicate) where TActionNotification : TPredicateNotification where TPredicateNotification : INotification
        {
            Manager.Listen<TActionNotification, TPredicateNotification>(listener, action, predicate);
        }

        /// <summary> Perform action on notification receive. <para/>
        /// If object is destroyed, when the notification is triggered the action be killed.</summary>
        public void Listen<TNotification>(INotificationListener listener, System.Action<TNotification> action) where TNotification : INotification
        {
            Manager.Listen<TNotification>(listener, action);
        }

        /// <summary> Perform trigger on notification receive. <para/>
        /// If object is destroyed, when the notification is triggered the trigger will ignored.</summary>
        public void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger) where TNotification : INotification
        {
            Manager.Listen(listener, trigger);
        }

        /// <summary> Stop receiving notifications with this listener.</summary>
        public void StopListener(INotificationListener listener)
        {
            Manager.StopListener(listener);
        }

        ///<summary> Post a notification to all listening managers. </summary>
        public void Trigger(INotification notification)
        {
            Manager.Trigger(notification);
        }
        #endregion Notifications

        #endregion Methods

        #region IAsynchronousOperation Implementation

        /// <summary>
        /// Needs a live wrapper, so it can only be called between OnInitialise and OnShutdown.
        /// </summary>
        public AsyncExecutorCollection GetAsynchronousExecutors()
        {
            return wrapper.AsynchronousExecutors;
        }
        /// <summary>
        /// Does nothing before initialisation or after shutdown.
        /// </summary>
        public void Reset()
        {
            if (wrapper != null)
            {
                wrapper.Reset();
            }
        }
        /// <summary>
        /// Returns false rather than throwing when there is no wrapper.
        /// </summary>
        public bool IsRegisteredForUpdate(UpdateType updateType)
        {
            return wrapper != null && wrapper.IsRegisteredForUpdate(updateType);
        }
        /// <summary>
        /// Hands this object to the wrapper along with the update type. Throws a null reference
        /// unless OnInitialise has run.
        /// </summary>
        public void RegisterForUpdate(UpdateType updateType)
        {
            wrapper.RegisterForUpdate(updateType, this);
        }
        public void UnregisterForUpdate(UpdateType updateType)
        {
            wrapper.UnregisterForUpdate(updateType);
        }
        #endregion

        /// <summary>
        /// Set in OnInitialise and disposed and cleared in OnShutdown, so it is null outside that
        /// span.
        /// </summary>
        [SerialiseIgnore]
        ObjectWrapper<ManagedObject<TManager>> wrapper;
    }
}
