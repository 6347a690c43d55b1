using System;

namespace Lanvivia.Timing
{
    /// <summary>
    /// The local monotonic clock, in seconds since the application started: the engine's real
    /// time since startup. Keeping the origin recent keeps the values small enough for the
    /// fixed-point form they travel in between peers.
    /// </summary>
    public static class SteadyTime
    {
        private static double? unixSecondsAtOrigin;

        public static double Now
        {
            get { return UnityEngine.Time.realtimeSinceStartup; }
        }

        /// <summary>
        /// The Unix time of the clock's origin, read from the system clock on first use.
        /// </summary>
        private static double UnixSecondsAtOrigin
        {
            get
            {
                if (unixSecondsAtOrigin == null)
                {
                    unixSecondsAtOrigin = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 - Now;
                }

                return unixSecondsAtOrigin.Value;
            }
        }

        public static double FromUnixTime(UnixTime unixTime)
        {
            return unixTime.seconds - UnixSecondsAtOrigin;
        }

        public static UnixTime ToUnixTime(double steadySeconds)
        {
            return UnixTime.FromSeconds(steadySeconds + UnixSecondsAtOrigin);
        }
    }
}
