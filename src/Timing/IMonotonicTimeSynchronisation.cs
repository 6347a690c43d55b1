namespace Lanvivia.Timing
{
    /// <summary>
    /// A source of monotonic time kept in step with another clock.
    /// </summary>
    public interface IMonotonicTimeSynchronisation
    {
        MonotonicTime synchronisedMonotonicNow { get; }
    }
}
