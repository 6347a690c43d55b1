/*
 * Server side of the Unet peer-to-peer layer: it routes messages arriving from clients, sends
 * messages to clients, and spawns or removes networked objects through NetworkServer. Create
 * builds the ScriptableObject and runs the private Setup, which stores the manager and message
 * handler and registers this object's handlers with that message handler. Incoming Unity messages
 * become UnetMessage values and are routed on their recipients field: relayed to all clients,
 * relayed to one client, or raised locally. Connections are kept in two lookups, by Unet
 * connection id and by player id, filled by the Register methods; SpawnMachine reads the player
 * lookup.
 */
using System;

using Lanvivia.Collections.Generic;
using Lanvivia.Hierarchy;
using Lanvivia.UnityWrapper;

using UnityEngine;
using UnityEngine.Networking;

namespace Lanvivia.Networking.PeerToPeer.Unet
{
    public sealed class UnetServerConnection : BaseNotificationObject, IPeerToPeerServerConnection
    {
        private UnetManager networkManager;
        private UnetMessageHandler messageHandler;

        private DeferredDictionary<int, NetworkConnection> connectionsByConnectionId;
        private DeferredDictionary<IPeerToPeerMachineId, NetworkConnection> connectionsByPlayerId;

        // Unet doesn't specify an id for the 'server connection' so we just treat it as the connection id '0'
        private UnetConnectionId serverConnectionId = UnetConnectionId.serverId;

        /// <summary>
        /// Blocks the inherited one-argument Setup so the object can only be set up with its
        /// manager and message handler, as Create does.
        /// </summary>
        protected override void Setup(IInitialiser initialiser)
        {
            throw new InvalidOperationException("Incorrect version of Setup() called.");
        }
        
        /// <summary>
        /// Must run before any other member is used, because the lookups and the handler references
        /// are created here.
        /// </summary>
        private void Setup(IInitialiser initialiser, UnetManager manager, UnetMessageHandler messageHandler)
        {
            base.Setup(initialiser);

            this.networkManager = manager;
            this.messageHandler = messageHandler;

            connectionsByConnectionId = new DeferredDictionary<int, NetworkConnection>();
            connectionsByPlayerId = new DeferredDictionary<IPeerToPeerMachineId, NetworkConnection>();

            messageHandler.RegisterServerMessageHandlers(this);
        }
        
        public override void Dispose()
        {
            // The handler is a UnityEngine.Object, so this uses Unity's equality, which treats a
            // destroyed handler as null. Unregistration is therefore skipped for a handler that has
            // already been destroyed.
            if (messageHandler != null)
            {
                // Undoes the registration made in Setup while the handler reference is still
                // available.
                messageHandler.UnregisterServerMessageHandlers();
                messageHandler = null;
            }

            networkManager = null;
            this.connectionsByConnectionId = null;
            this.connectionsByPlayerId = null;

            base.Dispose();
        }

        private void HandleServerOnlyMessage(UnetMessage unetMessage)
        {
            // A message for the server itself is converted back to a peer-to-peer message and
            // raised through the inherited Trigger, with no further network send.
            IPeerToPeerMessage message = messageHandler.GetPeerToPeerMessage(unetMessage);
            Trigger(message);
        }

        private void HandleAllClientsMessage(UnetMessage unetMessage)
        {
            NetworkServer.SendToAll(unetMessage.messageId, unetMessage);
        }

        private void HandleSingleClientMessage(UnetMessage unetMessage)
        {
            // The message is relayed unchanged to the one client named in its toConnectionId.
            int connId = unetMessage.toConnectionId.connectionId;

            NetworkServer.SendToClient(connId, unetMessage.messageId, unetMessage);
        }

        public void HandleUnityMessage(UnityEngine.Networking.NetworkMessage networkMessage)
        {
            // Rebuilds the UnetMessage from the raw NetworkMessage, then routes on its recipients;
            // any value other than the three handled ones throws ArgumentException.
            UnetMessage unetMessage = UnetMessage.CreateMessage(networkMessage);

            var recipients = unetMessage.recipients;
            switch(recipients)
            {
                case UnetMessage.Recipients.AllClients:
                    HandleAllClientsMessage(unetMessage);
                    break;
                case UnetMessage.Recipients.ServerOnly:
                    HandleServerOnlyMessage(unetMessage);
                    break;
                case UnetMessage.Recipients.SingleClient:
                    HandleSingleClientMessage(unetMessage);
                    break;
                default:
                    throw new ArgumentException("Unexpected recipients '" + recipients + "' in message recieved by client.");
            }
        }

        public void RegisterConnection(NetworkConnection connection)
        {
            int connectionId = connection.connectionId;
            connectionsByConnectionId.Add(connectionId, connection);
        }
        
        public void UnregisterConnection(NetworkConnection connection)
        {
            int connectionId = connection.connectionId;
            connectionsByConnectionId.Remove(connectionId);
        }

        public void RegisterPlayer(IPeerToPeerMachineId playerId, NetworkConnection connection)
        {
            // SpawnMachine finds a player's connection through this entry, so a player must be
            // registered here before it is spawned.
            connectionsByPlayerId.Add(playerId, connection);
        }

        public void UnregisterPlayer(IPeerToPeerMachineId playerId)
        {
            connectionsByPlayerId.Remove(playerId);
        }

        public bool IsLocalConnectionId(IPeerToPeerConnectionId connectionId)
        {
            // True only for the fixed server id; any other id counts as remote.
            return connectionId.Equals(serverConnectionId);
        }

        public void RegisterMachinePrefabForSpawning(GameObject gameObject)
        {
            networkManager.playerPrefab = gameObject;
        }
        
        public void SpawnMachine(IPeerToPeerMachineId playerId, GameObject gameObject)
        {
            // The id must be a UnetPlayerId, because its playerControllerId is passed on to
            // AddPlayerForConnection.
            NetworkConnection connection = connectionsByPlayerId[playerId];
            UnetPlayerId unetPlayerId = (UnetPlayerId)playerId;
            
            short playerControllerId = unetPlayerId.playerControllerId;
            NetworkServer.AddPlayerForConnection(connection, gameObject, playerControllerId);
        }
        
        public void SpawnGameObject(IPeerToPeerConnectionId authorityId, GameObject gameObject)
        {
            // The authority id must be a UnetConnectionId. The server id spawns an object owned by
            // the server; any other id spawns it with client authority for the connection at that
            // index in NetworkServer.connections, so id 3 reads connections[3].
            UnetConnectionId unetConnectionId = (UnetConnectionId)authorityId;
            
            if(unetConnectionId.isServer)
            {
                NetworkServer.Spawn(gameObject);
            }
            else
            {
                int connId = unetConnectionId.connectionId;

                NetworkConnection connection = NetworkServer.connections[connId];
                NetworkServer.SpawnWithClientAuthority(gameObject, connection);
            }
        }
        
        public void UnspawnGameObject(GameObject gameObject)
        {
            NetworkServer.Destroy(gameObject);
        }

        public void UnspawnGameObject(IPeerToPeerInstanceId networkId)
        {
            // Resolves the Unet instance id to the local GameObject through FindLocalObject before
            // destroying it.
            UnetInstanceId id = (UnetInstanceId)networkId;

            GameObject gameObject = NetworkServer.FindLocalObject(id.instanceId);
            NetworkServer.Destroy(gameObject);
        }

        public void SendToServerOnly(IPeerToPeerMessage message, PeerToPeerSocket socket)
        {
            // The server is the local peer, so a server-bound message is raised locally through
            // Trigger without going over the network.
            Trigger(message);
        }

        public void SendToAllClients(IPeerToPeerMessage message, PeerToPeerSocket socket)
        {
            UnetMessage unetMessage = messageHandler.CreateUnetMessage(message, serverConnectionId, UnetMessage.Recipients.AllClients);

            short messageId = unetMessage.messageId;

            switch(socket)
            {
                // Both reliable sockets map to SendToAll; only Unreliable uses the unreliable
                // send, and any other socket value throws.
                case PeerToPeerSocket.Reliable:
                case PeerToPeerSocket.ReliableOrdered:
                    NetworkServer.SendToAll(messageId, unetMessage);
                    break;
                case PeerToPeerSocket.Unreliable:
                    NetworkServer.SendUnreliableToAll(messageId, unetMessage);
                    break;
                default:
                    throw new ArgumentException("socket");
            }
        }
        
        public void SendToSingleClient(IPeerToPeerMessage message, IPeerToPeerConnectionId toConnectionId, PeerToPeerSocket socket)
        {
            // The target id must be a UnetConnectionId; its connection id picks the client for
            // SendToClient.
            UnetMessage unetMessage = messageHandler.CreateUnetMessage(message, serverConnectionId, (UnetConnectionId)toConnectionId);
            
            short msgId = unetMessage.messageId;
            int connectionId = ((UnetConnectionId)toConnectionId).connectionId;
            
            NetworkServer.SendToClient(connectionId, msgId, unetMessage);
        }

        public static UnetServerConnection Create(IInitialiser initialiser, UnetManager networkManager, UnetMessageHandler messageHandler)
        {
            // Unity ScriptableObjects come from CreateInstance rather than a constructor, and
            // Setup follows at once so the returned object is ready to use.
            UnetServerConnection serverConnection = ScriptableObject.CreateInstance<UnetServerConnection>();
            serverConnection.Setup(initialiser, networkManager, messageHandler);

            return serverConnection;
        }
    }
}
