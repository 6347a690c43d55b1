namespace Lanvivia.Networking
{
    /// <summary>
    /// A message sent in a session.
    /// </summary>
    public interface ISessionMessage
    {
    }
}
