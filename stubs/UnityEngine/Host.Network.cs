// A stand-in for the far end of the engine's network connections, not the engine: one process holds
// one program, so Host plays the other machine. It connects to the running server as a remote
// client, or accepts the running client's connection as a remote server, sends raw messages on that
// connection and keeps what arrives there; as a remote server it spawns and updates its copies of
// objects on the running client. It also adds matches as if another machine had made them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// The other machine's end of one connection.
        /// </summary>
        public sealed class RemotePeer
        {
            private readonly List<(short msgType, byte[] bytes, int channelId)> received = new List<(short, byte[], int)>();
            private readonly Action<short, byte[], int> deliver;
            private readonly Action disconnect;
            private readonly Action<int> error;

            internal RemotePeer(NetworkConnection connection, Action<short, byte[], int> deliver, Action disconnect, Action<int> error)
            {
                this.connection = connection;
                this.deliver = deliver;
                this.disconnect = disconnect;
                this.error = error;
                connection.transmit = (msgType, bytes, channelId) => received.Add((msgType, bytes, channelId));
            }

            /// <summary>
            /// This program's side of the connection.
            /// </summary>
            public NetworkConnection connection { get; private set; }

            /// <summary>
            /// What this program has sent to the far end, oldest first, each read afresh.
            /// </summary>
            public IEnumerable<NetworkMessage> Received
            {
                get { return received.Select(message => new NetworkMessage { msgType = message.msgType, conn = connection, reader = new NetworkReader(message.bytes), channelId = message.channelId }).ToArray(); }
            }

            /// <summary>
            /// Arrives in this program at once.
            /// </summary>
            public void Send(short msgType, MessageBase message, int channelId = 0)
            {
                var writer = new NetworkWriter();
                message.Serialize(writer);
                deliver(msgType, writer.ToArray(), channelId);
            }

            /// <summary>
            /// As the remote server: spawns the far machine's copy of an object on this program's
            /// client under the id, with its behaviours' initial state.
            /// </summary>
            public void SpawnObject(GameObject serverCopy, uint netId, bool clientHasAuthority)
            {
                NetworkIdentity identity = serverCopy.GetComponent<NetworkIdentity>();
                identity.netId = new NetworkInstanceId(netId);
                Send(MsgType.ObjectSpawn, new ObjectSpawnMessage
                {
                    netId = identity.netId,
                    assetId = identity.assetId,
                    position = serverCopy.transform.position,
                    rotation = serverCopy.transform.rotation,
                    hasAuthority = clientHasAuthority,
                    payload = identity.Serialize(true)
                });
            }

            /// <summary>
            /// As the remote server: sends the changes of the copy spawned by SpawnObject.
            /// </summary>
            public void UpdateObject(GameObject serverCopy)
            {
                NetworkIdentity identity = serverCopy.GetComponent<NetworkIdentity>();
                Send(MsgType.UpdateVars, new UpdateVarsMessage { netId = identity.netId, payload = identity.Serialize(false) });
            }

            public void Disconnect()
            {
                disconnect();
            }

            public void Error(int errorCode)
            {
                error(errorCode);
            }
        }

        /// <summary>
        /// Connects another machine's client to the running server, under the next free id.
        /// </summary>
        public static RemotePeer ConnectRemoteClient()
        {
            if (!NetworkServer.active)
            {
                throw new InvalidOperationException("No server is running");
            }
            var connection = new NetworkConnection(Math.Max(1, NetworkServer.connections.Count));
            var peer = new RemotePeer(connection,
                (msgType, bytes, channelId) => NetworkServer.Receive(connection, msgType, bytes, channelId),
                () => NetworkServer.RemoveConnection(connection, true),
                errorCode => NetworkManager.singleton.OnServerError(connection, errorCode));
            NetworkServer.AddConnection(connection);
            return peer;
        }

        /// <summary>
        /// Accepts the running client's connection as another machine's server, which gave it the
        /// connection id.
        /// </summary>
        public static RemotePeer AcceptAsRemoteServer(int connectionId = 1)
        {
            NetworkClient client = NetworkManager.singleton == null ? null : NetworkManager.singleton.client;
            if (client == null || client.connection != null)
            {
                throw new InvalidOperationException("No client is waiting for a server");
            }
            var connection = new NetworkConnection(connectionId);
            var peer = new RemotePeer(connection,
                (msgType, bytes, channelId) => client.Receive(connection, msgType, bytes, channelId),
                client.Disconnected,
                errorCode => NetworkManager.singleton.OnClientError(connection, errorCode));
            client.Connect(connection);
            return peer;
        }

        /// <summary>
        /// Lists a match as if another machine had made it.
        /// </summary>
        public static MatchInfoSnapshot AddRemoteMatch(string matchName, uint matchSize)
        {
            return NetworkMatch.AddMatch(matchName, matchSize);
        }

        /// <summary>
        /// The live components of the type in the loaded scenes and among the objects kept on load.
        /// </summary>
        internal static T[] FindSceneComponents<T>(bool includeInactive) where T : Object
        {
            return AllScenes().SelectMany(scene => scene.roots).SelectMany(Subtree)
                .Where(current => includeInactive || current.activeInHierarchy)
                .SelectMany(current => current.components).OfType<T>().Where(component => component).ToArray();
        }

        /// <summary>
        /// Runs the action at the start of the next frame.
        /// </summary>
        internal static void NextFrame(Action action)
        {
            QueueOperation(action, new AsyncOperation());
        }

        private static void ResetNetwork()
        {
            NetworkServer.Shutdown();
            NetworkClient.allClients.Clear();
            ClientScene.spawnHandlers.Clear();
            ClientScene.objects.Clear();
            NetworkMatch.matches.Clear();
            NetworkManager.singleton = null;
        }
    }
}
