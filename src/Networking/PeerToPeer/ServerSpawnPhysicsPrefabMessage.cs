/*
 * Spawn-prefab message that also carries an initial velocity. BaseSpawnController applies that
 * velocity to the spawned object's Rigidbody.
 */
using System;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer
{
    public class ServerSpawnPhysicsPrefabMessage : ServerSpawnPrefabMessage
    {
        [SerialiseInclude]
        public readonly Vector3 initialVelocity;

        public ServerSpawnPhysicsPrefabMessage(IPeerToPeerConnectionId connectionId, Vector3 position, Quaternion rotation, String prefabName, Vector3 initialVelocity)
            : base(connectionId, position, rotation, prefabName)
        {
            this.initialVelocity = initialVelocity;
        }

        /// <summary>
        /// Reads the base fields first and the velocity last. This mirrors Serialise, so the two
        /// methods must keep the same order.
        /// </summary>
        protected ServerSpawnPhysicsPrefabMessage(IPeerToPeerDeserialiser deserialiser)
            : base(deserialiser)
        {
            deserialiser.Deserialise(out initialVelocity);
        }

        /// <summary>
        /// The base fields are written first and the velocity is appended after them.
        /// </summary>
        public override void Serialise(IPeerToPeerSerialiser serialiser)
        {
            base.Serialise(serialiser);

            serialiser.Serialise(initialVelocity);
        }
    }
}
