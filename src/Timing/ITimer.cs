namespace Lanvivia.Timing
{
    /// <summary>
    /// A timer the timing manager keeps in expiry order.
    /// </summary>
    public interface ITimer
    {
        MonotonicTime expiryTime { get; }
    }
}
