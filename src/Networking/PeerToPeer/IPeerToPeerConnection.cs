using System;
using Lanvivia.Collections.Generic;
using Lanvivia.Pattern;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer
{
    /// <summary>
    /// Names one connection, the same on every peer; it travels in messages.
    /// </summary>
    public interface IPeerToPeerConnectionId : IPeerToPeerSerialisation
    {
    }

    /// <summary>
    /// Names one machine (a player) of a connection; used as a key.
    /// </summary>
    public interface IPeerToPeerMachineId
    {
    }

    /// <summary>
    /// What a peer knows of its roles in the session.
    /// </summary>
    public interface IPeerToPeerMachine
    {
        bool hasConnection { get; }

        bool isClientMachine { get; }

        bool isServerMachine { get; }

        IPeerToPeerConnectionId clientConnectionId { get; }

        IPeerToPeerConnectionId serverConnectionId { get; }
    }

    /// <summary>
    /// Registers the prefabs a client spawns when the server tells it to.
    /// </summary>
    public interface IPeerToPeerSpawning
    {
        void RegisterPrefabForSpawning(GameObject prefab);

        void UnregisterPrefabForSpawning(GameObject prefab);

        void ResetPrefabsForSpawning();
    }

    /// <summary>
    /// A client's connection to the server.
    /// </summary>
    public interface IPeerToPeerClientConnection : IPeerToPeerSender, IPeerToPeerSpawning, IDisposable
    {
        IPeerToPeerConnectionId connectionId { get; }
    }

    /// <summary>
    /// The server's side of the session: its clients' machines and the objects it spawns for them.
    /// </summary>
    public interface IPeerToPeerServerConnection : IPeerToPeerSender, IDisposable
    {
        void RegisterMachinePrefabForSpawning(GameObject gameObject);

        void SpawnMachine(IPeerToPeerMachineId machineId, GameObject gameObject);

        void SpawnGameObject(IPeerToPeerConnectionId authorityId, GameObject gameObject);

        void UnspawnGameObject(GameObject gameObject);

        void UnspawnGameObject(IPeerToPeerInstanceId networkId);
    }

    /// <summary>
    /// Something that may or may not be this peer's to change.
    /// </summary>
    public interface IPeerToPeerAuthority
    {
        bool hasAuthority { get; }
    }

    /// <summary>
    /// A networked object as the proxy of the controllers, objects and states that serve it: its
    /// id, and whether this peer owns it.
    /// </summary>
    public interface IPeerToPeerAuthorityProxy : IProxy, IPeerToPeerAuthority
    {
        IPeerToPeerInstanceId netId { get; }
    }

    /// <summary>
    /// A controller that sends through the peer-to-peer manager and knows this peer's roles.
    /// </summary>
    public interface IPeerToPeerController : IController, IPeerToPeerSender, IPeerToPeerMachine
    {
    }

    /// <summary>
    /// The identity of a networked object, owned by one connection.
    /// </summary>
    public interface IPeerToPeerIdentity : IPeerToPeerAuthority
    {
    }

    /// <summary>
    /// One synchronised value of a behaviour, registered with its PeerToPeerSyncHandler.
    /// </summary>
    public interface IPeerToPeerSyncVar
    {
        bool isDefault { get; }

        bool hasChanged { get; }

        void Unregister(PeerToPeerSyncHandler handler);

        void ResetToDefault();

        void Deserialise(IPeerToPeerDeserialiser deserialiser);

        void Serialise(IPeerToPeerSerialiser serialiser);
    }

    /// <summary>
    /// Counts of the messages sent or received, by message type.
    /// </summary>
    public interface IPeerToPeerMessageStatsHandler
    {
        IEnumerable<Type> allMessageTypes { get; }

        PeerToPeerMessageStats GetStatsForMessageType(Type messageType);

        void ResetStats();
    }
}
