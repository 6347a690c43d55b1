/*
 * Gives ScriptableObject assets the same update registration and async executor forwarding that
 * UnityBehaviour gives components, through an ObjectWrapper. The wrapper is built in OnEnable and
 * released in OnDisable or Dispose, so it exists only while the asset is enabled. A second
 * OnEnable builds a fresh one. Unlike the component base, UnregisterForUpdate has no quitting
 * guard and always calls the wrapper. The three lifecycle methods throw in the base, and ToString
 * is replaced by a debug string from TypeHelper.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Lanvivia.Execution;
using Lanvivia.Helper;
using Lanvivia.NotificationManagement;
using Lanvivia.UnityWrapper;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Lanvivia
{
    [SuppressMessage("ReSharper", "RedundantOverriddenMember")]
    public abstract class UnityScriptableObject : ScriptableObject, IObjectWrapperEvents, IDisposable
    {
        #region private_members

        /// <summary>
        /// Only OnEnable assigns this field. OnDisable and Dispose release it through
        /// DisposableHelper.
        /// </summary>
        [ SerialiseIgnore ] private ObjectWrapper<UnityScriptableObject> wrapper;

        #endregion

        #region constructors

        protected UnityScriptableObject()
        {
        }

        #endregion

        #region object_wrapper_events

        public AsyncExecutorCollection GetAsynchronousExecutors()
        {
            return this.wrapper.AsynchronousExecutors;
        }

        public bool IsRegisteredForUpdate(UpdateType updateType)
        {
            // The null test lets this answer false while the asset is disabled. The other
            // forwarding methods have no such test and need the asset enabled.
            return this.wrapper != null && this.wrapper.IsRegisteredForUpdate(updateType);
        }

        public void RegisterForUpdate(UpdateType updateType)
        {
            this.wrapper.RegisterForUpdate(updateType, this);
        }

        public void UnregisterForUpdate(UpdateType updateType)
        {
            this.wrapper.UnregisterForUpdate(updateType);
        }

        #endregion

        #region lifecycle

        public virtual UpdateState OnUpdate()
        {
            // Throws so that an override never relies on a base update. Each override must supply
            // its own UpdateState.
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

        #endregion

        #region unity_messages

        public virtual void Reset()
        {
            if (this.wrapper != null)
            {
                this.wrapper.Reset();
            }
        }

        /// <summary>
        /// This uses the same release path as OnDisable, so disposing and then disabling both go
        /// through DisposableHelper.
        /// </summary>
        public virtual void Dispose()
        {
            DisposableHelper.DisposeAndMakeDefault(ref this.wrapper);
        }

        #endregion

        #region aggregate_overrides

        protected virtual void OnEnable()
        {
            this.wrapper = new ObjectWrapper<UnityScriptableObject>(this);
        }

        protected virtual void OnDisable()
        {
            DisposableHelper.DisposeAndMakeDefault(ref this.wrapper);
        }

        #endregion

        #region legacy_overrides

        public override string ToString()
        {
            // The text comes from TypeHelper.GetDebugString, not from ScriptableObject's own
            // ToString.
            return TypeHelper.GetDebugString(this);
        }

        #endregion
    }
}
