// A stand-in for the engine's network client and client scene, not the engine: a client's one
// connection, the handlers it calls for what arrives, and the prefabs registered for spawning. A
// client of a remote server spawns, updates, hands authority over and destroys the objects the
// server's messages name (ObjectMessages.cs).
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
                var message = new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(bytes), channelId = channelId };
                switch (msgType)
                {
                case MsgType.ObjectSpawn:
                    ClientScene.Spawn(message.ReadMessage<ObjectSpawnMessage>());
                    break;
                case MsgType.UpdateVars:
                    ClientScene.UpdateVars(message.ReadMessage<UpdateVarsMessage>());
                    break;
                case MsgType.ClientAuthority:
                    ClientScene.SetAuthority(message.ReadMessage<ClientAuthorityMessage>());
                    break;
                case MsgType.ObjectDestroy:
                    ClientScene.Unspawn(message.ReadMessage<ObjectDestroyMessage>());
                    break;
                default:
                    conn.Dispatch(handlers, msgType, bytes, channelId);
                    break;
                }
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
            ClientScene.objects.Clear();
        }
    }

    public static class ClientScene
    {
        internal static readonly Dictionary<NetworkHash128, (SpawnDelegate spawn, UnSpawnDelegate unspawn)> spawnHandlers = new Dictionary<NetworkHash128, (SpawnDelegate, UnSpawnDelegate)>();
        internal static readonly Dictionary<NetworkInstanceId, GameObject> objects = new Dictionary<NetworkInstanceId, GameObject>();

        /// <summary>
        /// Being ready already is not checked here, unlike the engine, which logs an error and
        /// returns false when a connection has already been made ready.
        /// </summary>
        public static bool Ready(NetworkConnection conn)
        {
            conn.isReady = true;
            return conn.SendByChannel(MsgType.Ready, new MessageBase(), 0);
        }

        /// <summary>
        /// Negative controller ids go out here unchecked, unlike the engine, which logs an error
        /// and returns false for them.
        /// </summary>
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            return readyConn.SendByChannel(MsgType.AddPlayer, new ShortMessage { value = playerControllerId }, 0);
        }

        public static void RegisterPrefab(GameObject prefab, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler)
        {
            // A prefab with no NetworkIdentity throws here, unlike the engine, which logs an error
            // and registers nothing.
            spawnHandlers[prefab.GetComponent<NetworkIdentity>().assetId] = (spawnHandler, unspawnHandler);
        }

        public static void UnregisterPrefab(GameObject prefab)
        {
            spawnHandlers.Remove(prefab.GetComponent<NetworkIdentity>().assetId);
        }

        /// <summary>
        /// The prefab's spawn handler makes the object, which then reads its initial state and
        /// hears that it has started on the client.
        /// </summary>
        internal static void Spawn(ObjectSpawnMessage message)
        {
            (SpawnDelegate spawn, UnSpawnDelegate unspawn) handlers;
            if (!spawnHandlers.TryGetValue(message.assetId, out handlers))
            {
                Debug.LogError("No prefab is registered for spawning asset " + message.assetId.i0);
                return;
            }
            GameObject gameObject = handlers.spawn(message.position, message.assetId);
            gameObject.transform.position = message.position;
            gameObject.transform.rotation = message.rotation;
            NetworkIdentity identity = gameObject.GetComponent<NetworkIdentity>();
            identity.netId = message.netId;
            objects[message.netId] = gameObject;
            identity.Deserialize(message.payload, true);
            identity.Call(behaviour =>
            {
                behaviour.PreStartClient();
                behaviour.OnStartClient();
            });
            identity.SetAuthority(message.hasAuthority);
        }

        internal static void UpdateVars(UpdateVarsMessage message)
        {
            GameObject gameObject;
            if (objects.TryGetValue(message.netId, out gameObject))
            {
                gameObject.GetComponent<NetworkIdentity>().Deserialize(message.payload, false);
            }
        }

        internal static void SetAuthority(ClientAuthorityMessage message)
        {
            GameObject gameObject;
            if (objects.TryGetValue(message.netId, out gameObject))
            {
                gameObject.GetComponent<NetworkIdentity>().SetAuthority(message.authority);
            }
        }

        /// <summary>
        /// The object hears of its destruction, then goes to the prefab's unspawn handler.
        /// </summary>
        internal static void Unspawn(ObjectDestroyMessage message)
        {
            GameObject gameObject;
            if (objects.TryGetValue(message.netId, out gameObject))
            {
                objects.Remove(message.netId);
                NetworkIdentity identity = gameObject.GetComponent<NetworkIdentity>();
                identity.Call(behaviour => behaviour.OnNetworkDestroy());
                (SpawnDelegate spawn, UnSpawnDelegate unspawn) handlers;
                if (spawnHandlers.TryGetValue(identity.assetId, out handlers))
                {
                    handlers.unspawn(gameObject);
                }
                else
                {
                    Object.Destroy(gameObject);
                }
            }
        }
    }
}
