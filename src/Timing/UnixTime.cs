namespace Lanvivia.Timing
{
    /// <summary>
    /// A point in time as seconds since 1970-01-01 UTC.
    /// </summary>
    public struct UnixTime
    {
        public readonly double seconds;

        private UnixTime(double seconds)
        {
            this.seconds = seconds;
        }

        public static UnixTime FromSeconds(double seconds)
        {
            return new UnixTime(seconds);
        }
    }
}
