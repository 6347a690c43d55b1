// A stand-in for the engine's network manager, not the engine: it starts and stops the in-process
// server and client and calls its own callbacks as the connections come and go. A client that is
// not the host's own waits for Host to accept it as a remote server.
using System.Collections.Generic;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class ConnectionConfig
    {
        /// <summary>
        /// It starts at 0 and nothing in this stub reads it, while in the engine it sets how long a
        /// silent connection lasts before it is dropped.
        /// </summary>
        public uint DisconnectTimeout { get; set; }
    }

    public class PlayerController
    {
        public PlayerController(GameObject gameObject, short playerControllerId)
        {
            this.gameObject = gameObject;
            this.playerControllerId = playerControllerId;
        }

        public GameObject gameObject { get; private set; }

        public short playerControllerId { get; private set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        /// <summary>
        /// Only StartServer and StartClient set it here, unlike the engine, where the field is
        /// public and the manager sets it when it wakes.
        /// </summary>
        internal static NetworkManager singleton;

        public bool autoCreatePlayer = true;

        public GameObject playerPrefab { get; set; }

        public ConnectionConfig connectionConfig { get; } = new ConnectionConfig();

        public NetworkMatch matchMaker { get; private set; }

        public NetworkClient client { get; private set; }

        public void StartMatchMaker()
        {
            matchMaker = gameObject.GetComponent<NetworkMatch>() ?? gameObject.AddComponent<NetworkMatch>();
        }

        /// <summary>
        /// The match info is ignored here; the engine uses it to serve through the match relay.
        /// </summary>
        public bool StartServer(MatchInfo info)
        {
            if (NetworkServer.active)
            {
                return false;
            }
            singleton = this;
            NetworkServer.active = true;
            OnStartServer();
            return true;
        }

        public NetworkClient StartHost()
        {
            return StartHost(null);
        }

        /// <summary>
        /// The server starts and takes its own client's connection at once; the client hears of its
        /// connection on the next frame.
        /// </summary>
        public NetworkClient StartHost(MatchInfo info)
        {
            if (!StartServer(info))
            {
                return null;
            }
            OnStartHost();
            client = new NetworkClient();
            OnStartClient(client);
            NetworkConnection serverEnd = new NetworkConnection(0);
            NetworkConnection clientEnd = new NetworkConnection(0);
            serverEnd.transmit = (msgType, bytes, channelId) => Host.NextFrame(() => client.Receive(clientEnd, msgType, bytes, channelId));
            clientEnd.transmit = (msgType, bytes, channelId) => NetworkServer.Receive(serverEnd, msgType, bytes, channelId);
            NetworkServer.localClientActive = true;
            NetworkServer.AddConnection(serverEnd);
            NetworkClient hostClient = client;
            Host.NextFrame(() =>
            {
                if (client == hostClient)
                {
                    client.Connect(clientEnd);
                }
            });
            return client;
        }

        public NetworkClient StartClient()
        {
            return StartClient(null);
        }

        public NetworkClient StartClient(MatchInfo info)
        {
            singleton = this;
            client = new NetworkClient();
            OnStartClient(client);
            return client;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        /// <summary>
        /// The server's connections close; the host's own client hears that it is disconnected.
        /// </summary>
        public void StopServer()
        {
            if (NetworkServer.active)
            {
                OnStopServer();
                bool hadLocalClient = NetworkServer.localClientActive;
                NetworkServer.Shutdown();
                if (hadLocalClient && client != null)
                {
                    client.Disconnected();
                }
            }
        }

        public void StopClient()
        {
            if (client != null)
            {
                OnStopClient();
                client.Shutdown();
                client = null;
            }
        }

        /// <summary>
        /// Stops the running manager's server and client, and forgets it.
        /// </summary>
        public static void Shutdown()
        {
            if (singleton != null)
            {
                singleton.StopHost();
                singleton = null;
            }
        }

        /// <summary>
        /// The running server sends its objects' changes once the frame's updates are done.
        /// </summary>
        private void LateUpdate()
        {
            // Changes go out every frame here, unlike the engine, which waits out each behaviour's
            // send interval.
            if (NetworkServer.active && singleton == this)
            {
                NetworkServer.SendDirtyObjects();
            }
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStopServer()
        {
        }

        public virtual void OnStartHost()
        {
        }

        public virtual void OnStopHost()
        {
        }

        public virtual void OnStartClient(NetworkClient client)
        {
        }

        public virtual void OnStopClient()
        {
        }

        public virtual void OnServerConnect(NetworkConnection conn)
        {
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            NetworkServer.DestroyPlayersForConnection(conn);
        }

        public virtual void OnServerError(NetworkConnection conn, int errorCode)
        {
        }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            NetworkServer.SetClientReady(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            // The player is made at the prefab's own pose and a missing prefab is not checked,
            // unlike the engine, which uses a start position when one exists and logs an error for
            // a missing prefab.
            GameObject player = Instantiate(playerPrefab);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
        {
            OnServerAddPlayer(conn, playerControllerId);
        }

        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null)
            {
                NetworkServer.Destroy(player.gameObject);
            }
        }

        public virtual void OnServerSceneChanged(string sceneName)
        {
        }

        /// <summary>
        /// Makes the connection ready, and adds a player when the engine's own flag asks for one.
        /// </summary>
        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer)
            {
                ClientScene.AddPlayer(conn, 0);
            }
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnClientError(NetworkConnection conn, int errorCode)
        {
        }

        public virtual void OnClientNotReady(NetworkConnection conn)
        {
        }

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
        }

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success)
            {
                StartHost(matchInfo);
            }
        }

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success)
            {
                StartClient(matchInfo);
            }
        }

        public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
        {
        }

        public virtual void OnSetMatchAttributes(bool success, string extendedInfo)
        {
        }

        public virtual void OnDestroyMatch(bool success, string extendedInfo)
        {
        }
    }
}
