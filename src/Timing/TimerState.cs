namespace Lanvivia.Timing
{
    /// <summary>
    /// What a timer reports once it has expired: done, or started on another period.
    /// </summary>
    public enum TimerState
    {
        Finished,
        Restarting
    }
}
