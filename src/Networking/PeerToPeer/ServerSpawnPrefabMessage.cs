/*
 * Spatial spawn message naming a prefab. The server loads the prefab by this name and spawns it at
 * the message's position and rotation with the given authority.
 */
using System;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer
{
    public class ServerSpawnPrefabMessage : BaseSpawnSpatialMessage
    {
        [SerialiseInclude]
        public readonly String prefabName;

        public ServerSpawnPrefabMessage(IPeerToPeerConnectionId authorityId, Vector3 position, Quaternion rotation, String prefabName)
            : base(authorityId, position, rotation)
        {
            this.prefabName = prefabName;
        }

        /// <summary>
        /// The prefab name is read after the base spatial fields, matching the write order in
        /// Serialise.
        /// </summary>
        protected ServerSpawnPrefabMessage(IPeerToPeerDeserialiser deserialiser)
            : base(deserialiser)
        {
            deserialiser.Deserialise(out prefabName);
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser)
        {
            base.Serialise(serialiser);

            serialiser.Serialise(prefabName);
        }
    }
}
