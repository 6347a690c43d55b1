// A stand-in for the engine's network transport, not the engine: messages travel in this process
// as the bytes MessageBase.Serialize writes. A connection hands what is sent on it to its far end:
// the host's client on the next frame, the host's server at once, or a remote end that Host drives.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public delegate GameObject SpawnDelegate(Vector3 position, NetworkHash128 assetId);

    public delegate void UnSpawnDelegate(GameObject spawned);

    public class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public int channelId;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var message = new TMsg();
            message.Deserialize(reader);
            return message;
        }
    }

    /// <summary>
    /// The engine's own message ids, below the ones a game registers.
    /// </summary>
    public class MsgType
    {
        public const short Ready = 1;
        public const short AddPlayer = 2;
        public const short ObjectSpawn = 3;
        public const short UpdateVars = 4;
        public const short ClientAuthority = 5;
        public const short ObjectDestroy = 6;
        public const short RemovePlayer = 7;
        public const short Highest = 47;

        public static string MsgTypeToString(short value)
        {
            switch (value)
            {
            case Ready:
                return "Ready";
            case AddPlayer:
                return "AddPlayer";
            default:
                return "[" + value + "]";
            }
        }
    }

    public class NetworkConnection
    {
        /// <summary>
        /// Carries what is sent on this connection to its far end: message id, bytes, channel.
        /// </summary>
        internal Action<short, byte[], int> transmit;

        public NetworkConnection(int connectionId)
        {
            this.connectionId = connectionId;
        }

        public int connectionId { get; private set; }

        public bool isReady { get; set; }

        public bool isConnected { get; internal set; } = true;

        public List<PlayerController> playerControllers { get; } = new List<PlayerController>();

        public bool SendByChannel(short msgType, MessageBase message, int channelId)
        {
            if (!isConnected)
            {
                return false;
            }
            var writer = new NetworkWriter();
            message.Serialize(writer);
            transmit(msgType, writer.ToArray(), channelId);
            return true;
        }

        /// <summary>
        /// Calls the handler for the message id, with a reader over the bytes.
        /// </summary>
        internal void Dispatch(Dictionary<short, NetworkMessageDelegate> handlers, short msgType, byte[] bytes, int channelId)
        {
            NetworkMessageDelegate handler;
            if (!handlers.TryGetValue(msgType, out handler))
            {
                Debug.LogError("Unknown message ID " + msgType + " on connection " + connectionId);
                return;
            }
            handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(bytes), channelId = channelId });
        }
    }

    /// <summary>
    /// The player controller id that AddPlayer and RemovePlayer carry.
    /// </summary>
    public sealed class ShortMessage : MessageBase
    {
        public short value;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(value);
        }

        public override void Deserialize(NetworkReader reader)
        {
            value = reader.ReadInt16();
        }
    }

    public class LogFilter
    {
        public enum FilterLevel
        {
            Developer,
            Debug,
            Info,
            Warn,
            Error,
            Fatal
        }

        public static int currentLogLevel = (int)FilterLevel.Info;
    }

    public class NetworkTransport
    {
        public static void Shutdown()
        {
        }
    }
}
