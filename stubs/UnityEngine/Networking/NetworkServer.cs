// A stand-in for the engine's network server, not the engine: the connections the running server
// holds, indexed by their ids, the handlers it calls for what arrives, and the objects it spawns.
// A spawned object gets the next id and goes with its initial state to every ready client that is
// not the host's own (which shares the server's objects); each frame a dirty object's changes go
// to them too, and a destroyed object's id.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        private static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static readonly List<NetworkConnection> connectionList = new List<NetworkConnection>();
        private static readonly Dictionary<NetworkInstanceId, GameObject> spawned = new Dictionary<NetworkInstanceId, GameObject>();
        private static uint nextNetId;

        public static bool active { get; internal set; }

        public static bool localClientActive { get; internal set; }

        /// <summary>
        /// Indexed by connection id; a gone connection leaves a null.
        /// </summary>
        public static List<NetworkConnection> connections
        {
            get { return connectionList; }
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public static void UnregisterHandler(short msgType)
        {
            handlers.Remove(msgType);
        }

        public static bool SendToAll(short msgType, MessageBase message)
        {
            return SendByChannelToAll(msgType, message, 0);
        }

        public static bool SendUnreliableToAll(short msgType, MessageBase message)
        {
            return SendByChannelToAll(msgType, message, 1);
        }

        private static bool SendByChannelToAll(short msgType, MessageBase message, int channelId)
        {
            bool sent = false;
            foreach (NetworkConnection connection in connectionList.Where(connection => connection != null).ToArray())
            {
                sent |= connection.SendByChannel(msgType, message, channelId);
            }
            return sent;
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase message)
        {
            // An unknown id is skipped silently here, unlike the engine, which logs an error.
            if (connectionId < connectionList.Count && connectionList[connectionId] != null)
            {
                connectionList[connectionId].SendByChannel(msgType, message, 0);
            }
        }

        /// <summary>
        /// A client that becomes ready is sent every object spawned so far.
        /// </summary>
        public static void SetClientReady(NetworkConnection conn)
        {
            // No spawn-finished messages mark the start and end of the batch here, unlike the
            // engine.
            conn.isReady = true;
            if (IsRemote(conn))
            {
                foreach (GameObject gameObject in spawned.Values.ToArray())
                {
                    SendSpawn(conn, gameObject);
                }
            }
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            // A second player with the same controller id is not refused here, unlike the engine,
            // which logs an error and returns false.
            conn.playerControllers.Add(new PlayerController(player, playerControllerId));
            return SpawnWithClientAuthority(player, conn);
        }

        public static void Spawn(GameObject gameObject)
        {
            // Nothing here stops a spawn while the server is inactive; the engine refuses it with
            // an error.
            NetworkIdentity identity = gameObject.GetComponent<NetworkIdentity>();
            identity.netId = new NetworkInstanceId(++nextNetId);
            identity.hasAuthority = identity.clientAuthorityOwner == null || !IsRemote(identity.clientAuthorityOwner);
            spawned[identity.netId] = gameObject;
            identity.Call(behaviour => behaviour.OnStartServer());
            if (localClientActive)
            {
                identity.Call(behaviour => behaviour.OnStartClient());
            }
            if (identity.hasAuthority)
            {
                identity.Call(behaviour => behaviour.OnStartAuthority());
            }
            foreach (NetworkConnection conn in ReadyRemoteConnections())
            {
                SendSpawn(conn, gameObject);
            }
        }

        public static bool SpawnWithClientAuthority(GameObject gameObject, NetworkConnection conn)
        {
            gameObject.GetComponent<NetworkIdentity>().clientAuthorityOwner = conn;
            Spawn(gameObject);
            // Always true here; the engine returns false, with an error, for a connection that is
            // not ready.
            return true;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            GameObject gameObject;
            spawned.TryGetValue(netId, out gameObject);
            return gameObject;
        }

        public static void Destroy(GameObject gameObject)
        {
            NetworkIdentity identity = gameObject.GetComponent<NetworkIdentity>();
            if (spawned.Remove(identity.netId))
            {
                foreach (NetworkConnection conn in ReadyRemoteConnections())
                {
                    conn.SendByChannel(MsgType.ObjectDestroy, new ObjectDestroyMessage { netId = identity.netId }, 0);
                }
                identity.Call(behaviour => behaviour.OnNetworkDestroy());
            }
            Object.Destroy(gameObject);
        }

        /// <summary>
        /// Sends the changes of each object whose behaviours have dirty bits, and clears them.
        /// </summary>
        internal static void SendDirtyObjects()
        {
            foreach (GameObject gameObject in spawned.Values.Where(gameObject => gameObject != null).ToArray())
            {
                NetworkIdentity identity = gameObject.GetComponent<NetworkIdentity>();
                if (identity.isDirty)
                {
                    var message = new UpdateVarsMessage { netId = identity.netId, payload = identity.Serialize(false) };
                    foreach (NetworkConnection conn in ReadyRemoteConnections())
                    {
                        conn.SendByChannel(MsgType.UpdateVars, message, 0);
                    }
                }
            }
        }

        private static bool IsRemote(NetworkConnection conn)
        {
            return !(localClientActive && conn.connectionId == 0);
        }

        private static NetworkConnection[] ReadyRemoteConnections()
        {
            return connectionList.Where(conn => conn != null && conn.isReady && IsRemote(conn)).ToArray();
        }

        private static void SendSpawn(NetworkConnection conn, GameObject gameObject)
        {
            NetworkIdentity identity = gameObject.GetComponent<NetworkIdentity>();
            conn.SendByChannel(MsgType.ObjectSpawn, new ObjectSpawnMessage
            {
                netId = identity.netId,
                assetId = identity.assetId,
                position = gameObject.transform.position,
                rotation = gameObject.transform.rotation,
                hasAuthority = identity.clientAuthorityOwner == conn,
                payload = identity.Serialize(true)
            }, 0);
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            // Only players are destroyed here; the engine also destroys the other objects the
            // connection has authority over.
            foreach (PlayerController player in conn.playerControllers)
            {
                if (player.gameObject != null)
                {
                    Destroy(player.gameObject);
                }
            }
            conn.playerControllers.Clear();
        }

        internal static void AddConnection(NetworkConnection conn)
        {
            while (connectionList.Count <= conn.connectionId)
            {
                connectionList.Add(null);
            }
            connectionList[conn.connectionId] = conn;
            NetworkManager.singleton.OnServerConnect(conn);
        }

        internal static void RemoveConnection(NetworkConnection conn, bool tell)
        {
            if (conn.connectionId < connectionList.Count && connectionList[conn.connectionId] == conn)
            {
                connectionList[conn.connectionId] = null;
                conn.isConnected = false;
                if (tell)
                {
                    NetworkManager.singleton.OnServerDisconnect(conn);
                }
            }
        }

        /// <summary>
        /// What a client sent arrives here: the engine's own messages go to the manager's
        /// callbacks, the rest to the registered handlers.
        /// </summary>
        internal static void Receive(NetworkConnection conn, short msgType, byte[] bytes, int channelId)
        {
            if (!active || !conn.isConnected)
            {
                return;
            }
            switch (msgType)
            {
            case MsgType.Ready:
                NetworkManager.singleton.OnServerReady(conn);
                break;
            case MsgType.AddPlayer:
                NetworkManager.singleton.OnServerAddPlayer(conn, new NetworkReader(bytes).ReadInt16());
                break;
            case MsgType.RemovePlayer:
                short playerControllerId = new NetworkReader(bytes).ReadInt16();
                PlayerController player = conn.playerControllers.FirstOrDefault(current => current.playerControllerId == playerControllerId);
                if (player != null)
                {
                    conn.playerControllers.Remove(player);
                    NetworkManager.singleton.OnServerRemovePlayer(conn, player);
                }
                break;
            default:
                conn.Dispatch(handlers, msgType, bytes, channelId);
                break;
            }
        }

        internal static void Shutdown()
        {
            foreach (NetworkConnection conn in connectionList.Where(connection => connection != null))
            {
                conn.isConnected = false;
            }
            connectionList.Clear();
            handlers.Clear();
            spawned.Clear();
            nextNetId = 0;
            active = false;
            localClientActive = false;
        }
    }
}
