namespace Lanvivia.Networking
{
    /// <summary>
    /// A serialiser for XML bodies.
    /// </summary>
    public interface IXmlSerialiser : RestManager.ISerialiser
    {
    }
}
