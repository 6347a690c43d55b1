namespace Lanvivia
{
    /// <summary>
    /// Something started that can be cancelled; Cancel reports whether it was.
    /// </summary>
    public interface IHandle
    {
        bool Cancel();
    }
}
