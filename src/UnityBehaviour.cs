/*
 * Gives scene components a shared base that forwards update registration and async executor access
 * to a BehaviourWrapper. The wrapper is created in Awake and released in OnDestroy, so
 * GetAsynchronousExecutors, RegisterForUpdate and UnregisterForUpdate need to be called in
 * between, because they use the wrapper without a null check. IsRegisteredForUpdate is the one
 * query that returns false when there is no wrapper.
 */
using Lanvivia.Execution;
using Lanvivia.Helper;
using Lanvivia.NotificationManagement;
using Lanvivia.UnityWrapper;
using UnityEngine;

namespace Lanvivia
{
    public class UnityBehaviour : MonoBehaviour, IBehaviourEvents
    {
        private BehaviourWrapper<UnityBehaviour> wrapper;

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Set only by OnApplicationQuit and never cleared here. UnregisterForUpdate reads it.
        /// </summary>
        public bool isQuittingApplication { get; private set; }

        #region unity_messages

        public virtual void Awake()
        {
            this.wrapper = new BehaviourWrapper<UnityBehaviour>(this);
        }

        public virtual void Reset()
        {
            // Reset can run before Awake has built the wrapper, so the call is skipped when there
            // is none.
            if (this.wrapper != null)
            {
                this.wrapper.Reset();
            }
        }

        public virtual void OnDestroy()
        {
            DisposableHelper.DisposeAndMakeDefault(ref this.wrapper);
        }

        public virtual void OnApplicationQuit()
        {
            this.isQuittingApplication = true;
        }

        #endregion

        #region IBehaviourEventsWrapper

        public AsyncExecutorCollection GetAsynchronousExecutors()
        {
            return this.wrapper.AsynchronousExecutors;
        }

        public void RegisterForUpdate(UpdateType updateType)
        {
            this.wrapper.RegisterForUpdate(updateType, this);
        }

        public bool IsRegisteredForUpdate(UpdateType updateType)
        {
            return this.wrapper != null && this.wrapper.IsRegisteredForUpdate(updateType);
        }

        public void UnregisterForUpdate(UpdateType updateType)
        {
            // Once quitting has begun, unregistering is skipped and the wrapper is not touched
            // during shutdown.
            if (this.isQuittingApplication == false)
            {
                this.wrapper.UnregisterForUpdate(updateType);
            }
        }

        #endregion

        #region lifecycle

        public virtual UpdateState OnUpdate()
        {
            // The base throws, so an override must not call base.OnUpdate. OnLateUpdate and
            // OnFixedUpdate follow the same rule.
            throw new System.InvalidOperationException("Don't call down to this base method - it's not necessary.");
        }

        public virtual UpdateState OnLateUpdate()
        {
            throw new System.InvalidOperationException("Don't call down to this base method - it's not necessary.");
        }

        public virtual UpdateState OnFixedUpdate()
        {
            throw new System.InvalidOperationException("Don't call down to this base method - it's not necessary.");
        }
        #endregion
    }
}
