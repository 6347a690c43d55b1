/*
 * Holds two static registries that let custom types travel through the peer-to-peer serialiser: a
 * set of types allowed to write themselves, and a map from each type to a factory that rebuilds an
 * instance from a deserialiser. Both start with the same eight types. They are separate, so a type
 * added to one is not added to the other, and it must be in both to be sent and then read back.
 */
using System;
using Lanvivia.Collections.Generic;
using Lanvivia.Maths;
using Lanvivia.NetworkManagement;
using Lanvivia.Timing;

namespace Lanvivia.Networking.PeerToPeer {
    public static class PeerToPeerHelper {
        public static class Serialisation {
            private static readonly HashSet<Type> serialisableTypes = new HashSet<Type>{
                typeof(LongId),
                typeof(MonotonicTime),
                typeof(Normal),
                typeof(CompressedNormal),
                typeof(CompressedPosition),
                typeof(CompressedRotation),
                typeof(CompressedVelocity),
                typeof(CompressedPositionAndVelocity),
            };

            /// <summary>
            /// Looks up the objectType passed in, not the value's runtime type; a registered type
            /// whose value does not implement IPeerToPeerSerialisation fails at the cast with
            /// InvalidCastException, and an unregistered one throws ArgumentOutOfRangeException
            /// before anything is written.
            /// </summary>
            public static void Serialise(Type objectType, object objectToSerialise, IPeerToPeerSerialiser serialiser) {
                if (serialisableTypes.Contains(objectType)) {
                    var serialisationObject = (IPeerToPeerSerialisation)objectToSerialise;
                    serialisationObject.Serialise(serialiser);
                }
                else {
                    throw new ArgumentOutOfRangeException("objectType", $"Cannot find primitive serialiser for {objectType}");
                }
            }

            /// <summary>
            /// This changes process-wide state used by every later Serialise call.
            /// </summary>
            public static void Register(Type type) {
                serialisableTypes.Add(type);
            }

            public static void Unregister(Type type) {
                serialisableTypes.Remove(type);
            }

            public static void Register(IEnumerable<Type> types) {
                foreach (var type in types) {
                    Register(type);
                }
            }

            public static void Unregister(IEnumerable<Type> types) {
                foreach (var type in types) {
                    Unregister(type);
                }
            }
        }

        public static class Deserialisation {
            public delegate object DeserialiseObjectDelegate(IPeerToPeerDeserialiser deserialiser);

            static readonly Dictionary<Type, DeserialiseObjectDelegate> deserialiseObjectDelegatesByTypes = new Dictionary<Type, DeserialiseObjectDelegate>{
                {typeof(LongId), deserialiser => new LongId(deserialiser) },
                {typeof(MonotonicTime), deserialiser => new MonotonicTime(deserialiser) },
                {typeof(Normal), deserialiser => new Normal(deserialiser) },
                {typeof(CompressedNormal), deserialiser => new CompressedNormal(deserialiser) },
                {typeof(CompressedPosition), deserialiser => new CompressedPosition(deserialiser) },
                {typeof(CompressedRotation), deserialiser => new CompressedRotation(deserialiser) },
                {typeof(CompressedVelocity), deserialiser => new CompressedVelocity(deserialiser) },
                {typeof(CompressedPositionAndVelocity), deserialiser => new CompressedPositionAndVelocity(deserialiser) },
            };

            /// <summary>
            /// The factory reads the stream itself, so it must consume exactly what that type's
            /// Serialise writes; for example, a LongId is rebuilt by its deserialiser constructor.
            /// </summary>
            public static object Deserialise(Type objectType, IPeerToPeerDeserialiser deserialiser) {
                DeserialiseObjectDelegate primitiveDeserialiser;
                if (deserialiseObjectDelegatesByTypes.TryGetValue(objectType, out primitiveDeserialiser)) {
                    return primitiveDeserialiser(deserialiser);
                }
                else {
                    throw new ArgumentOutOfRangeException("objectType", $"Cannot find primitive deserialiser for {objectType}");
                }
            }

            /// <summary>
            /// Registering a type here without also calling Serialisation.Register lets it be read
            /// but not written.
            /// </summary>
            public static void Register(Type type, DeserialiseObjectDelegate deserialiseObjectDelegate) {
                deserialiseObjectDelegatesByTypes.Add(type, deserialiseObjectDelegate);
            }

            public static void Unregister(Type type) {
                deserialiseObjectDelegatesByTypes.Remove(type);
            }

            /// <summary>
            /// Registers the keys one at a time, each with its own delegate, so if a Register call
            /// fails partway the keys handled before it stay registered.
            /// </summary>
            public static void Register(IReadOnlyDictionary<Type, DeserialiseObjectDelegate> deserialisedObjectDelegatesByType) {
                var types = deserialisedObjectDelegatesByType.Keys;
                foreach (var type in types) {
                    var deserialiseObjectDelegate = deserialisedObjectDelegatesByType[type];
                    Register(type, deserialiseObjectDelegate);
                }
            }

            public static void Unregister(IEnumerable<Type> types) {
                foreach (var type in types) {
                    Unregister(type);
                }
            }
        }
    }
}
