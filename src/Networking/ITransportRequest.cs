namespace Lanvivia.Networking
{
    /// <summary>
    /// A request sent over a transport.
    /// </summary>
    public interface ITransportRequest
    {
    }
}
