/*
 * Base for UNET network behaviours that bridges engine callbacks to this framework. A
 * BehaviourWrapper created in Awake handles update registration and asynchronous executors. It is
 * disposed in OnDestroy or OnNetworkDestroy. The engine's start callbacks are sealed. Authority
 * changes reach OnChangeOfAuthority only after Start has set isInitialised. OnSerialize and
 * OnDeserialize wrap the UNET reader and writer, so subclasses override OnSerialise and
 * OnDeserialise instead; by default only the rotation is synced, and only in the initial state.
 */
using System;
using System.Text;
using Lanvivia.Collections.Generic;
using Lanvivia.Execution;
using Lanvivia.Helper;
using Lanvivia.NotificationManagement;
using Lanvivia.UnityWrapper;
using UnityEngine;
using UnityEngine.Networking;
using Exception = System.Exception;

namespace Lanvivia.Networking.PeerToPeer.Unet
{
    public abstract class UnetBehaviour : NetworkBehaviour, IBehaviourEvents
    {
        /// <summary>
        /// A static field shared by every instance; when true, Start skips OnNetworkObjectReady.
        /// </summary>
        public static bool ignoreNetwork = false;

        private BehaviourWrapper<UnetBehaviour> wrapper;

        private bool isInitialised;

        protected UnetBehaviour()
        { }

        protected string simpleDebugString
        {
            get
            {
                StringBuilder result = BuildDebugString(false);

                return result.ToString();
            }
        }

        protected string verboseDebugString
        {
            get
            {
                StringBuilder result = BuildDebugString(true);

                return result.ToString();
            }
        }

        /// <summary>
        /// The non-verbose form is the name, a comma, the type name and netId. For example, an
        /// object named Crate of type Box gives "Crate, Box: netId=" followed by netId's string.
        /// </summary>
        protected virtual StringBuilder BuildDebugString(bool verbose)
        {
            if (verbose)
            {
                String debugString = TypeHelper.GetDebugString(this);

                return new StringBuilder(debugString);
            }

            StringBuilder builder = new StringBuilder(name);

            builder.Append(", ");
            builder.Append(GetType().Name);
            builder.Append(": netId=");
            builder.Append(netId.ToString());

            return builder;
        }

        /// <summary>
        /// Sealed so subclasses cannot override these engine callbacks; each one only calls base.
        /// </summary>
        public sealed override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
        }

        public sealed override void OnStartClient()
        {
            base.OnStartClient();
        }

        public sealed override void OnStartServer()
        {
            base.OnStartServer();
        }

        /// <summary>
        /// Reports a gain in authority only when hasAuthority is actually true.
        /// </summary>
        public sealed override void OnStartAuthority()
        {
            base.OnStartAuthority();

            if (isInitialised && hasAuthority)
            {
                OnChangeOfAuthority(true);
            }
        }

        /// <summary>
        /// Reports a loss of authority only when hasAuthority is now false.
        /// </summary>
        public sealed override void OnStopAuthority()
        {
            base.OnStopAuthority();

            if (isInitialised && !hasAuthority)
            {
                OnChangeOfAuthority(false);
            }
        }

        protected virtual void OnChangeOfAuthority(bool hasAuthority)
        {
        }

        public sealed override void PreStartClient()
        {
            base.PreStartClient();
        }

        public bool isQuittingApplication
        {
            get;
            private set;
        }

        /// <summary>
        /// Every wrapper-based method depends on this running first.
        /// </summary>
        public virtual void Awake()
        {
            wrapper = new BehaviourWrapper<UnetBehaviour>(this);
        }

        /// <summary>
        /// OnNetworkObjectReady runs before isInitialised is set, so authority callbacks arriving
        /// during it are not forwarded.
        /// </summary>
        protected virtual void Start()
        {
            if (!ignoreNetwork)
            {
                OnNetworkObjectReady();
            }

            // From here on the engine's authority callbacks reach OnChangeOfAuthority.
            isInitialised = true;
        }

        /// <summary>
        /// The wrapper can be null here if Reset runs before Awake or after disposal.
        /// </summary>
        public virtual void Reset()
        {
            if (wrapper != null)
            {
                wrapper.Reset();
            }
        }

        protected virtual void OnNetworkObjectReady()
        { }

        public virtual void OnApplicationQuit()
        {
            isQuittingApplication = true;
        }

        public virtual void OnDestroy()
        {
            DisposableHelper.DisposeAndMakeDefault(ref wrapper);
        }

        public AsyncExecutorCollection GetAsynchronousExecutors()
        {
            return wrapper.AsynchronousExecutors;
        }

        /// <summary>
        /// Returns false when there is no wrapper, instead of throwing as the other wrapper methods
        /// would.
        /// </summary>
        public bool IsRegisteredForUpdate(UpdateType updateType)
        {
            return wrapper != null && wrapper.IsRegisteredForUpdate(updateType);
        }

        public void RegisterForUpdate(UpdateType updateType)
        {
            wrapper.RegisterForUpdate(updateType, this);
        }

        /// <summary>
        /// Skipped once the application is quitting.
        /// </summary>
        public void UnregisterForUpdate(UpdateType updateType)
        {
            if (!isQuittingApplication)
            {
                wrapper.UnregisterForUpdate(updateType);
            }
        }

        /// <summary>
        /// Subclasses override this, and the lateupdate and fixed-update variants below, without
        /// calling base, since each base version throws.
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

        /// <summary>
        /// Reads the rotation only in the initial state, mirroring OnSerialise.
        /// </summary>
        protected virtual void OnDeserialise(IPeerToPeerDeserialiser deserialiser, bool initialState)
        {
            if (initialState)
            {
                transform.rotation = deserialiser.Deserialise<Quaternion>();
            }
        }

        /// <summary>
        /// Returns true only when it wrote data. Overrides must write and read in the same order.
        /// </summary>
        protected virtual bool OnSerialise(IPeerToPeerSerialiser serialiser, bool initialState)
        {
            if (initialState)
            {
                serialiser.Serialise(transform.rotation);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Base UNET data is read first and this class's data second, matching the order in
        /// OnSerialize.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
            OnDeserialise(new UnetDeserialiser(reader), initialState);
        }

        /// <summary>
        /// Reports a change if either the base or OnSerialise wrote anything.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            bool result = false;
            result |= base.OnSerialize(writer, initialState);
            result |= OnSerialise(new UnetSerialiser(writer), initialState);

            return result;
        }

        /// <summary>
        /// Clearing isInitialised stops later authority callbacks from reaching
        /// OnChangeOfAuthority.
        /// </summary>
        public override void OnNetworkDestroy()
        {
            DisposableHelper.DisposeAndMakeDefault(ref wrapper);

            isInitialised = false;

            base.OnNetworkDestroy();
        }

        public override string ToString()
        {
            return simpleDebugString;
        }
    }
}
