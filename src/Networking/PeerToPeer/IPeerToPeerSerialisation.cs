namespace Lanvivia.Networking.PeerToPeer
{
    /// <summary>
    /// An object that writes its own data for another peer.
    /// </summary>
    public interface IPeerToPeerSerialisation
    {
        void Serialise(IPeerToPeerSerialiser serialiser);
    }

    /// <summary>
    /// An object that reads its data back through a constructor taking the deserialiser.
    /// </summary>
    public interface IPeerToPeerDeserialisation
    {
    }
}
