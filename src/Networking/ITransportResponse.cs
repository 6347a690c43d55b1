namespace Lanvivia.Networking
{
    /// <summary>
    /// What a transport answered: its status code and the error code it gave, if any.
    /// </summary>
    public interface ITransportResponse
    {
        int StatusCodeValue { get; }
        string ErrorCode { get; }
    }
}
