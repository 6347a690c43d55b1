// A stand-in for the engine's network client and client scene, not the engine: a client's one
// connection, the handlers it calls for what arrives, and the prefabs registered for spawning.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        internal static readonly List<NetworkClient> allClients = new List<NetworkClient>();

        private readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

        public NetworkClient()
        {
            allClients.Add(this);
        }

        public NetworkConnection connection { get; private set; }

        public bool isConnected
        {
            get { return connection != null && connection.isConnected; }
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public void UnregisterHandler(short msgType)
        {
            handlers.Remove(msgType);
        }

        public bool SendByChannel(short msgType, MessageBase message, int channelId)
        {
            return isConnected && connection.SendByChannel(msgType, message, channelId);
        }

        public static void ShutdownAll()
        {
            foreach (NetworkClient client in allClients.ToArray())
            {
                client.Shutdown();
            }
        }

        internal void Connect(NetworkConnection conn)
        {
            connection = conn;
            NetworkManager.singleton.OnClientConnect(conn);
        }

        internal void Receive(NetworkConnection conn, short msgType, byte[] bytes, int channelId)
        {
            if (conn == connection && conn.isConnected)
            {
                conn.Dispatch(handlers, msgType, bytes, channelId);
            }
        }

        /// <summary>
        /// The far end dropped the connection.
        /// </summary>
        internal void Disconnected()
        {
            if (isConnected)
            {
                connection.isConnected = false;
                NetworkManager.singleton.OnClientDisconnect(connection);
            }
        }

        internal void Shutdown()
        {
            if (connection != null && connection.isConnected)
            {
                connection.isConnected = false;
                if (NetworkServer.localClientActive && connection.connectionId == 0)
                {
                    NetworkServer.RemoveConnection(NetworkServer.connections[0], false);
                    NetworkServer.localClientActive = false;
                }
            }
            handlers.Clear();
            allClients.Remove(this);
        }
    }

    public static class ClientScene
    {
        internal static readonly Dictionary<NetworkHash128, (SpawnDelegate spawn, UnSpawnDelegate unspawn)> spawnHandlers = new Dictionary<NetworkHash128, (SpawnDelegate, UnSpawnDelegate)>();

        public static bool Ready(NetworkConnection conn)
        {
            conn.isReady = true;
            return conn.SendByChannel(MsgType.Ready, new MessageBase(), 0);
        }

        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            return readyConn.SendByChannel(MsgType.AddPlayer, new ShortMessage { value = playerControllerId }, 0);
        }

        public static void RegisterPrefab(GameObject prefab, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler)
        {
            spawnHandlers[prefab.GetComponent<NetworkIdentity>().assetId] = (spawnHandler, unspawnHandler);
        }

        public static void UnregisterPrefab(GameObject prefab)
        {
            spawnHandlers.Remove(prefab.GetComponent<NetworkIdentity>().assetId);
        }
    }
}
