/*
 * Forms the base for networked Unity components that sit beside a PeerToPeerIdentity, and wires
 * each one to the peer-to-peer manager and the notification manager it receives in Setup. Static
 * setup methods collect behaviours from loaded scenes or from under one GameObject and call Setup
 * on each. Start then checks the setup record and broadcasts the starting authority as a
 * ChangeOfAuthorityNotification. Send methods and machine queries forward to the peer-to-peer
 * manager, and listen and trigger calls forward to the notification manager. Synchronised state
 * lives in a lazily created PeerToPeerSyncHandler, which is written and read after the base
 * class's own data and is released on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Lanvivia.Extensions;
using Lanvivia.Helper;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;
using Lanvivia.UnityWrapper;
using Lanvivia.Networking.PeerToPeer.Unet;


namespace Lanvivia.Networking.PeerToPeer
{
    /// <summary>
    /// authorityId and hasAuthority look this component up on every read, and the RequireComponent
    /// attribute keeps it present.
    /// </summary>
    [RequireComponent(typeof(PeerToPeerIdentity))]
    public abstract class BasePeerToPeerBehaviour : UnetBehaviour, IListenAndNotify, IPeerToPeerSender, IPeerToPeerMachine, IPeerToPeerAuthorityProxy
    {
        private NotificationManager notificationManager;
        /// <summary>
        /// Setup records each setup here under the concrete type, and Start checks that record.
        /// </summary>
        private BehaviourSetupHandler setupHandler;
        /// <summary>
        /// Stays null until the underlying network id is non-empty.
        /// </summary>
        private IPeerToPeerInstanceId cachedNetId;


        protected BasePeerToPeerBehaviour()
        {
            // Do nothing
        }

        protected IInitialiser Initialiser { get; set; }

        protected PeerToPeerManager peerToPeerManager { get; set; }

        /// <summary>Wraps and caches the underlying network instance id.</summary>
        public new IPeerToPeerInstanceId netId
        {
            get
            {
                // The id is cached only once the underlying value is non-empty. Until then the
                // getter returns null and tries again on the next read, so an id read before the
                // network assigns one is never frozen as empty.
                if (cachedNetId == null)
                {
                    if (!base.netId.IsEmpty())
                    {
                        cachedNetId = new UnetInstanceId(base.netId);
                    }
                }

                return cachedNetId;
            }
        }

        /// <summary>Reports the network id of the connection that owns this behaviour.</summary>
        public IPeerToPeerConnectionId authorityId
        {
            get
            {
                // The identity is fetched on each read rather than cached, so the result follows
                // the identity's current state.
                PeerToPeerIdentity identity = GetComponent<PeerToPeerIdentity>();
                return identity.connectionId;
            }
        }

        /// <summary>Reports whether this machine holds authority over this behaviour.</summary>
        public bool hasAuthority
        {
            get
            {
                PeerToPeerIdentity identity = GetComponent<PeerToPeerIdentity>();
                return identity.hasAuthority;
            }
        }

        #region Synchronisation.
        private PeerToPeerSyncHandler synchronisationHandler;

        /// <summary>
        /// Creates the handler on the first call and lets the subclass register its synchronised
        /// variables on it once per handler. After ReleaseSynchronisationHandler, the next call
        /// builds a fresh handler and registers the variables again.
        /// </summary>
        protected PeerToPeerSyncHandler AcquireSynchronisationHandler()
        {
            if (synchronisationHandler == null)
            {
                synchronisationHandler = new PeerToPeerSyncHandler(this);
                RegisterSyncVars(synchronisationHandler);
            }

            return synchronisationHandler;
        }

        protected void ReleaseSynchronisationHandler()
        {
            // Disposes the handler and resets the field to its default, so a later Acquire starts
            // over.
            DisposableHelper.DisposeAndMakeDefault(ref synchronisationHandler);
        }
        #endregion
        #region IListenAndNotify Implementation.
        /// <summary>
        /// These listen and trigger members need Setup to have set notificationManager. Only
        /// StopListener(listener) tolerates a missing manager, so Reset and the destroy hooks can
        /// call it on an object that was never set up.
        /// </summary>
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

        public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate) where TActionNotification : TPredicateNotification where TPredicateNotification : INotification
        {
            notificationManager.Listen<TActionNotification, TPredicateNotification>(listener, action, predicate);
        }

        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action) where TNotification : INotification
        {
            notificationManager.Listen<TNotification>(listener, action);
        }

        public void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger) where TNotification : INotification
        {
            notificationManager.Listen<TNotification>(listener, trigger);
        }

        public void StopListener(INotificationListener listener)
        {
            if (notificationManager != null)
            {
                notificationManager.StopListener(listener);
            }
        }

        public void Trigger(INotification notification)
        {
            notificationManager.Trigger(notification);
        }
        #endregion
        #region Object-Specific Methods.
        /// <summary>
        /// Called from AcquireSynchronisationHandler each time a new handler is built. Overrides
        /// add their synchronised variables to the handler.
        /// </summary>
        protected virtual void RegisterSyncVars(PeerToPeerSyncHandler handler)
        {
            // Do nothing
        }

        /// <summary>
        /// The order matters here. Initialiser and both managers are stored before
        /// AcquireSynchronisationHandler runs, so a RegisterSyncVars override can already use them.
        /// </summary>
        public virtual void Setup(IInitialiser initialiser, bool isClient, bool isServer)
        {
            setupHandler.RegisterSetup(initialiser, GetType());

            Initialiser = initialiser;

            peerToPeerManager = initialiser.GetManager<PeerToPeerManager>();
            notificationManager = initialiser.GetManager<NotificationManager>();

            AcquireSynchronisationHandler();
            return;
        }

        public override void Reset()
        {
            base.Reset();

            // Stop all notifiers from notifying this object.
            StopListener(this);
        }
        #endregion
        #region Sealed Methods
        /// <summary>
        /// Sealed, so subclasses cannot replace Awake.
        /// </summary>
        public sealed override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Hands the setup record this object's hierarchy path of names before base.Start runs.
        /// Unless the network is ignored, it then announces the current authority once.
        /// </summary>
        protected sealed override void Start()
        {
            string pathOfNames = TransformHelper.GetPathOfNames(transform);
            setupHandler.Validate(pathOfNames);

            base.Start();

            if (!ignoreNetwork)
            {
                OnChangeOfAuthority(hasAuthority);
            }
        }
        #endregion
        #region IPeerToPeerSender Implementation
        /// <summary>
        /// These forwarders dereference peerToPeerManager, so they work only after Setup.
        /// </summary>
        public void SendToServerOnly(IPeerToPeerMessage message, PeerToPeerSocket socket)
        {
            peerToPeerManager.SendToServerOnly(message, socket);
        }

        public void SendToAllClients(IPeerToPeerMessage message, PeerToPeerSocket socket)
        {
            peerToPeerManager.SendToAllClients(message, socket);
        }

        public void SendToSingleClient(IPeerToPeerMessage message, IPeerToPeerConnectionId clientConnectionId, PeerToPeerSocket socket)
        {
            peerToPeerManager.SendToSingleClient(message, clientConnectionId, socket);
        }
        #endregion
        #region IPeerToPeerMachine Implementation
        public bool hasConnection { get { return peerToPeerManager.hasConnection; } }

        public bool isClientMachine { get { return peerToPeerManager.isClientMachine; } }

        public bool isServerMachine { get { return peerToPeerManager.isServerMachine; } }

        public IPeerToPeerConnectionId clientConnectionId { get { return peerToPeerManager.clientConnectionId; } }

        public IPeerToPeerConnectionId serverConnectionId { get { return peerToPeerManager.serverConnectionId; } }
        #endregion
        #region Standard Method Override.
        /// <summary>
        /// Matches authority-change notifications that carry this object's netId.
        /// </summary>
        protected bool IsMyNotification(ChangeOfAuthorityNotification notification)
        {
            return notification.IsIntendedFor(netId);
        }

        protected override void OnChangeOfAuthority(bool hasAuthority)
        {
            base.OnChangeOfAuthority(hasAuthority);

            // The notification carries netId, so listeners can pick out their own with
            // IsMyNotification.
            INotification notification = new ChangeOfAuthorityNotification(netId, hasAuthority);
            Trigger(notification);
        }

        protected virtual bool IsMyMessage(BasePeerToPeerMessageWithPeerToPeerId message)
        {
            return message.IsIntendedFor(netId);
        }

        protected virtual bool IsMyNotification(BaseNotificationWithPeerToPeerId notification)
        {
            return notification.IsIntendedFor(netId);
        }

        protected override void OnDeserialise(IPeerToPeerDeserialiser deserialiser, bool initialState)
        {
            // The handler is acquired first, so data that arrives before Setup still has a handler
            // to read into.
            PeerToPeerSyncHandler synchronisationHandler = AcquireSynchronisationHandler();
            // The base data is read before the handler data, the same order in which OnSerialise
            // writes them.
            base.OnDeserialise(deserialiser, initialState);

            synchronisationHandler.Deserialise(deserialiser, initialState);
        }

        // Return true if data is dirty/
        protected override bool OnSerialise(IPeerToPeerSerialiser serialiser, bool initialState)
        {
            PeerToPeerSyncHandler synchronisationHandler = AcquireSynchronisationHandler();
            bool dirty = false;
            dirty |= base.OnSerialise(serialiser, initialState);

            // The non-short-circuit | makes the handler write its data even when the base has
            // already reported dirty. For example, base true and handler false returns true, and
            // both parts are written.
            return dirty | synchronisationHandler.Serialise(serialiser, initialState);
        }

        public override void OnDestroy()
        {
            ReleaseSynchronisationHandler();
            // StopListener is skipped while the application quits.
            if (!isQuittingApplication)
            {
                StopListener(this);
            }

            base.OnDestroy();
        }

        public override void OnNetworkDestroy()
        {
            // Network destruction gets the same cleanup as OnDestroy.
            ReleaseSynchronisationHandler();
            if (!isQuittingApplication)
            {
                StopListener(this);
            }

            base.OnNetworkDestroy();
        }
        #endregion
        #region Setup Methods
        private static void SetupBehaviours(IInitialiser initialiser, bool isClient, bool isServer, BasePeerToPeerBehaviour[] behaviours)
        {
            foreach (BasePeerToPeerBehaviour behaviour in behaviours)
            {
                GameObject gameObject = behaviour.gameObject;
                // FindObjectsOfTypeAll also returns prefab and asset instances that belong to no
                // loaded scene. Only behaviours in a loaded scene are set up.
                if (gameObject.scene.isLoaded)
                {
                    behaviour.Setup(initialiser, isClient, isServer);
                }
            }

            return;
        }

        public static void SetupAllPeerToPeerBehaviours<TBehaviour>(IInitialiser initialiser, bool isClient, bool isServer)
            where TBehaviour : BasePeerToPeerBehaviour
        {
            // Resources.FindObjectsOfTypeAll includes inactive objects as well as active ones.
            TBehaviour[] behaviours = Resources.FindObjectsOfTypeAll<TBehaviour>();
            SetupBehaviours(initialiser, isClient, isServer, behaviours);
            return;
        }

        public static void SetupBehaviours(IInitialiser initialiser, bool isClient, bool isServer, GameObject gameObject)
        {
            // GetComponentsInChildren includes the object itself but, without includeInactive,
            // skips inactive children.
            BasePeerToPeerBehaviour[] behaviours = gameObject.GetComponentsInChildren<BasePeerToPeerBehaviour>();
            SetupBehaviours(initialiser, isClient, isServer, behaviours);

            return;
        }
        #endregion
    }
}
