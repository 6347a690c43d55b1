/*
 * Carries the data needed to interpolate one networked instance: a monotonic time plus four
 * sequences of normals, rotations, positions and position-velocity pairs. On the wire the base id
 * comes first, then the time, then each sequence in that fixed order as an int count followed by
 * its items. When the static compressMessage flag is on, each item is converted to its compressed
 * type before writing and decompressed after reading; when it is off, raw values are written. The
 * deserialising constructor mirrors Serialise step by step, so the two must change together.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using Lanvivia.Collections.Generic;
using Lanvivia.Helper;
using Lanvivia.Linq;
using Lanvivia.Maths;
using Lanvivia.Timing;

namespace Lanvivia.Networking.PeerToPeer {
    public class InterpolationSynchronisationMessage : BasePeerToPeerMessageWithPeerToPeerId {
        [SerialiseInclude]
        public readonly MonotonicTime time;

        [SerialiseIgnore]
        public readonly IEnumerable<Normal> normals;
        [SerialiseIgnore]
        public readonly IEnumerable<Quaternion> rotations;
        [SerialiseIgnore]
        public readonly IEnumerable<Vector3> positions;
        [SerialiseIgnore]
        public readonly IEnumerable<Tuple<Vector3, Vector3>> positionVelocityPairs; // Item1: position, Item2: velocity

        /// <summary>
        /// Static, and read both when writing and when reading, so sender and receiver must agree
        /// on it; a mismatch makes the reader treat compressed data as raw or the reverse, and
        /// changing it affects every instance.
        /// </summary>
        public static bool compressMessage = true;

        public InterpolationSynchronisationMessage(IPeerToPeerInstanceId netId, MonotonicTime time, IEnumerable<Normal> normals, IEnumerable<Quaternion> rotations, IEnumerable<Vector3> positions, IEnumerable<Tuple<Vector3, Vector3>> positionVelocityPairs) : base(netId) {
            this.time = time;
            // The sequences are stored by reference, not copied, so their contents at the time
            // Serialise runs are what gets sent.
            this.normals = normals;
            this.rotations = rotations;
            this.positions = positions;
            this.positionVelocityPairs = positionVelocityPairs;
        }

        protected InterpolationSynchronisationMessage(IPeerToPeerDeserialiser deserialiser) : base(deserialiser) {
            deserialiser.Deserialise(out time);

            // This branch must match the one Serialise took on the sender, because neither layout
            // writes a marker saying which was used.
            if (compressMessage) {
                normals = DeserialiseAndDecompressData<Normal, CompressedNormal>(deserialiser);
                rotations = DeserialiseAndDecompressData<Quaternion, CompressedRotation>(deserialiser);
                positions = DeserialiseAndDecompressData<Vector3, CompressedPosition>(deserialiser);
                positionVelocityPairs = DeserialiseAndDecompressData<Tuple<Vector3, Vector3>, CompressedPositionAndVelocity>(deserialiser);
            }
            else {
                normals = DeserialiseData<Normal>(deserialiser);
                rotations = DeserialiseData<Quaternion>(deserialiser);
                positions = DeserialiseData<Vector3>(deserialiser);
                positionVelocityPairs = DeserialiseData<Tuple<Vector3, Vector3>>(deserialiser);
            }
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser) {
            base.Serialise(serialiser);

            serialiser.Serialise(time);

            if (compressMessage) {
                CompressAndSerialiseData<Normal, CompressedNormal>(serialiser, normals, CompressedNormal.Create);
                CompressAndSerialiseData<Quaternion, CompressedRotation>(serialiser, rotations, CompressedRotation.Create);
                CompressAndSerialiseData<Vector3, CompressedPosition>(serialiser, positions, CompressedPosition.Create);
                CompressAndSerialiseData<Tuple<Vector3, Vector3>, CompressedPositionAndVelocity>(serialiser, positionVelocityPairs, CompressedPositionAndVelocity.Create);
            }
            else {
                SerialiseData(serialiser, normals);
                SerialiseData(serialiser, rotations);
                SerialiseData(serialiser, positions);
                SerialiseData(serialiser, positionVelocityPairs);
            }
        }

        /// <summary>
        /// Reads an int count, then that many items; a count of zero or below yields an empty list.
        /// </summary>
        static IEnumerable<TData> DeserialiseData<TData>(IPeerToPeerDeserialiser deserialiser) {
            var deserialisedDataEntries = new Collections.Generic.List<TData>();
            int dataCount;
            deserialiser.Deserialise(out dataCount);
            for (int i = 0; i < dataCount; ++i) {
                TData deserialisedData;
                deserialiser.Deserialise(out deserialisedData);
                deserialisedDataEntries.Add(deserialisedData);
            }

            return deserialisedDataEntries;
        }

        static void SerialiseData<TData>(IPeerToPeerSerialiser serialiser, IEnumerable<TData> data) {
            // The count is written before the items, so the sequence must give the same number of
            // items when it is enumerated again below.
            var dataCount = data.Count();
            serialiser.Serialise(dataCount);
            foreach (var item in data) {
                serialiser.Serialise(item);
            }
        }

        /// <summary>
        /// Every item is converted first, so the compressed list is complete and its count is exact
        /// before SerialiseData writes it; for example, two positions write the count 2 and then
        /// two CompressedPosition values.
        /// </summary>
        static void CompressAndSerialiseData<TData, TCompressedData>(IPeerToPeerSerialiser serialiser, IEnumerable<TData> allUncompressedData, System.Func<TData, TCompressedData> constructor) where TCompressedData : ICompressedType<TData> {
            var compressedData = new Collections.Generic.List<TCompressedData>();
            foreach (var uncompressedData in allUncompressedData) {
                var data = constructor(uncompressedData);
                compressedData.Add(data);
            }

            SerialiseData(serialiser, compressedData);
        }

        static IEnumerable<TData> DeserialiseAndDecompressData<TData, TCompressedData>(IPeerToPeerDeserialiser deserialiser) where TCompressedData : ICompressedType<TData> {
            var deserialisedData = new Collections.Generic.List<TData>();

            // Reads the compressed list in the SerialiseData layout, then decompresses each entry
            // in turn, so the output order matches what the sender passed in.
            var allCompressedData = DeserialiseData<TCompressedData>(deserialiser);
            foreach (var data in allCompressedData) {
                var decompressedData = data.Decompress();
                deserialisedData.Add(decompressedData);
            }

            return deserialisedData;
        }

        /// <summary>
        /// Text form only; it plays no part in the wire layout.
        /// </summary>
        public override string ToString() {
            var builder = new StringBuilder("[");
            builder.Append(this.GetType().ToString());
            builder.Append(": time=");
            builder.Append(time.ToString());
            builder.Append(", normals=");
            builder.Append(TypeHelper.GetStringForSerialisableData(normals));
            builder.Append(", rotations=");
            builder.Append(TypeHelper.GetStringForSerialisableData(rotations));
            builder.Append(", positions=");
            builder.Append(TypeHelper.GetStringForSerialisableData(positions));
            builder.Append(", positionVelocityPairs=");
            builder.Append(TypeHelper.GetStringForSerialisableData(positionVelocityPairs));
            builder.Append("]");

            return builder.ToString();
        }
    }
}
