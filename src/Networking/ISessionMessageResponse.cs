namespace Lanvivia.Networking
{
    /// <summary>
    /// The answer to a session message.
    /// </summary>
    public interface ISessionMessageResponse
    {
    }
}
