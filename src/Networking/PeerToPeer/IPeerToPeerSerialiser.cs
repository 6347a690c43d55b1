/*
 * Declares the paired contracts for writing values to another peer and reading them back. Each
 * Serialise method has a Deserialise counterpart, and the reader must call them in the same order
 * the writer did. Types written through SerialiseInterface must implement
 * IPeerToPeerSerialisation, and types read back through DeserialiseInterface must implement
 * IPeerToPeerDeserialisation.
 */
using System;
using System.Reflection;

namespace Lanvivia.Networking.PeerToPeer
{
    /// <summary>
    /// Writes values for another peer; BasePeerToPeerSerialiser describes the encoding rules.
    /// </summary>
    public interface IPeerToPeerSerialiser
    {
        void Serialise<TPrimitive>(TPrimitive primitiveToSerialise);

        void Serialise<TPrimitive>(TPrimitive[] arrayToSerialise);

        void SerialiseInterface<TInterface>(TInterface interfaceToSerialise) where TInterface : IPeerToPeerSerialisation;

        void SerialiseInterface<TInterface>(TInterface[] arrayToSerialise) where TInterface : IPeerToPeerSerialisation;

        /// <summary>
        /// Pairs with DeserialiseObjectOfType, which is given only a type; UnetMessageHandler reads
        /// messages with typeof(IPeerToPeerMessage), and the concrete type comes from the payload.
        /// </summary>
        void SerialiseObjectOfType(Type serialisationType, object objectToSerialise);

        void SerialiseObjectAttributes<TAttribute>(object objectToSerialise, BindingFlags bindingFlags) where TAttribute : Attribute;

        void SerialiseObjectSerialisableAttributes<TObject>(TObject objectToSerialise) where TObject : IPeerToPeerSerialisation;

        /// <summary>
        /// Pairs with DeserialiseBytesWithCount, which takes no size, so the array's length must
        /// travel with the bytes.
        /// </summary>
        void SerialiseBytesWithCount(byte[] bytes);

        /// <summary>
        /// The reader must pass the same numBytes to DeserialiseSpecifiedNumberOfBytes.
        /// </summary>
        void SerialiseSpecifiedNumberOfBytes(byte[] bytes, int numBytes);
    }

    /// <summary>
    /// Reads back what IPeerToPeerSerialiser wrote, in the same order.
    /// </summary>
    public interface IPeerToPeerDeserialiser
    {
        void Deserialise<TPrimitive>(out TPrimitive primitiveToDeserialise);

        TPrimitive Deserialise<TPrimitive>();

        void Deserialise<TPrimitive>(out TPrimitive[] arrayToDeserialise);

        void DeserialiseInterface<TInterface>(out TInterface interfaceToDeserialise) where TInterface : IPeerToPeerDeserialisation;

        TInterface DeserialiseInterface<TInterface>() where TInterface : IPeerToPeerDeserialisation;

        void DeserialiseInterface<TInterface>(out TInterface[] arrayToDeserialise) where TInterface : IPeerToPeerDeserialisation;

        object DeserialiseObjectOfType(Type serialisationType);

        void DeserialiseObjectAttributes<TAttribute>(object objectToDeserialise, BindingFlags bindingFlags) where TAttribute : Attribute;

        void DeserialiseObjectSerialisableAttributes<TObject>(TObject objectToDeserialise) where TObject : IPeerToPeerDeserialisation;

        byte[] DeserialiseBytesWithCount();

        byte[] DeserialiseSpecifiedNumberOfBytes(int numBytes);
    }
}
