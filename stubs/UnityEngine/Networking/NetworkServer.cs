// A stand-in for the engine's network server, not the engine: the connections the running server
// holds, indexed by their ids, the handlers it calls for what arrives, and the objects it spawns
// (given ids here; sending them to clients is not part of this stand-in).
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
            if (connectionId < connectionList.Count && connectionList[connectionId] != null)
            {
                connectionList[connectionId].SendByChannel(msgType, message, 0);
            }
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            conn.playerControllers.Add(new PlayerController(player, playerControllerId));
            return SpawnWithClientAuthority(player, conn);
        }

        public static void Spawn(GameObject gameObject)
        {
            NetworkIdentity identity = gameObject.GetComponent<NetworkIdentity>();
            identity.netId = new NetworkInstanceId(++nextNetId);
            spawned[identity.netId] = gameObject;
        }

        public static bool SpawnWithClientAuthority(GameObject gameObject, NetworkConnection conn)
        {
            Spawn(gameObject);
            gameObject.GetComponent<NetworkIdentity>().clientAuthorityOwner = conn;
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
            spawned.Remove(gameObject.GetComponent<NetworkIdentity>().netId);
            Object.Destroy(gameObject);
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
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
            active = false;
            localClientActive = false;
        }
    }
}
