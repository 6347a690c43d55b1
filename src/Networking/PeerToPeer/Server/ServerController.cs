/*
 * Server-side object that keeps clients alive and forwards unspawn requests. Its two-argument
 * Setup, reached through Create, stores the server connection, subscribes to unspawn notifications
 * and destroy messages, and starts a repeating timer. That timer sends a HeartbeatMessage reliably
 * to all clients every ten seconds until Dispose cancels it.
 */
using System;
using Lanvivia.Helper;
using Lanvivia.Hierarchy;
using Lanvivia.Timing;
using Lanvivia.Timing.Timer;
using Lanvivia.UnityWrapper;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    public class ServerController : BaseNotificationObject
    {
        /// <summary>
        /// The interval is fixed for every instance at ten seconds.
        /// </summary>
        private readonly TimeSpan heartbeatInterval = TimeSpan.FromSeconds(10.0f);
        private TimingManager timingManager;

        private InfiniteRepeatTimer heartbeatTimer;

        private IPeerToPeerServerConnection connection;

        public ServerController()
        { }

        /// <summary>
        /// Always throws, so the controller cannot start without a connection.
        /// </summary>
        protected override void Setup(IInitialiser initialiser)
        {
            throw new InvalidOperationException("Incorrect version of Setup() called.");
        }

        /// <summary>
        /// The callbacks object is built before base.Setup, but the timer is created and started
        /// only after the connection is stored, so OnHeartbeat always has a connection to send on.
        /// </summary>
        protected virtual void Setup(IInitialiser initialiser, IPeerToPeerServerConnection connection)
        {
            InfiniteRepeatTimer.Callbacks heartbeatTimerCallbacks = new InfiniteRepeatTimer.Callbacks(OnHeartbeat, null);

            base.Setup(initialiser);

            this.connection = connection;

            timingManager = initialiser.GetManager<TimingManager>();

            this.Listen<ServerUnspawnGameObjectNotification>(this, OnUnspawnGameObject);
            this.Listen<DestroySpawnedGameObjectMessage>(this, OnDestroySpawnedGameObject);

            heartbeatTimer = new InfiniteRepeatTimer(heartbeatInterval, heartbeatTimerCallbacks);

            timingManager.StartTimer(heartbeatTimer);
        }

        /// <summary>
        /// A fresh message is built on each tick and sent on the reliable channel.
        /// </summary>
        private void OnHeartbeat(InfiniteRepeatTimer timer)
        {
            HeartbeatMessage message = new HeartbeatMessage();

            connection.SendToAllClients(message, PeerToPeerSocket.Reliable);
        }

        /// <summary>
        /// The timer is cancelled before base disposal so no heartbeat fires after teardown.
        /// </summary>
        public override void Dispose()
        {
            HandleHelper.CancelAndMakeDefault(ref heartbeatTimer);

            base.Dispose();
        }

        /// <summary>
        /// Unspawns by network instance id.
        /// </summary>
        private void OnUnspawnGameObject(ServerUnspawnGameObjectNotification notification)
        {
            IPeerToPeerInstanceId networkId = notification.networkId;

            connection.UnspawnGameObject(networkId);
        }

        /// <summary>
        /// Unspawns by GameObject reference.
        /// </summary>
        private void OnDestroySpawnedGameObject(DestroySpawnedGameObjectMessage message)
        {
            GameObject gameObject = message.gameObject;

            connection.UnspawnGameObject(gameObject);
        }

        /// <summary>
        /// Create is the path that runs the two-argument Setup.
        /// </summary>
        public static ServerController Create(IInitialiser initialiser, IPeerToPeerServerConnection connection)
        {
            ServerController newObject = CreateInstance<ServerController>();
            newObject.Setup(initialiser, connection);

            return newObject;
        }
    }
}
