namespace Lanvivia.Networking
{
    /// <summary>
    /// A serialiser for JSON bodies.
    /// </summary>
    public interface IJsonSerialiser : RestManager.ISerialiser
    {
    }
}
