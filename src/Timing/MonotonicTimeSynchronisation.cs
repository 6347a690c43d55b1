using System;

namespace Lanvivia.Timing
{
    /// <summary>
    /// A class for synchronising <see cref="MonotonicTime"/> values (as there is no general 
    /// way to ensure these values are synchronised).
    /// </summary>
    public class MonotonicTimeSynchronisation
    {
        /// <summary>
        /// Synchronised time minus monotonic time. It is zero until the first resync, so until then
        /// now equals MonotonicTime.now.
        /// </summary>
        private TimeSpan synchronisedTimeDifference = default(TimeSpan);

        /// <summary>
        /// Resynchronise <see cref="MonotonicTime"/> starting from a known point in time where the system was
        /// in a synchronised state.
        /// </summary>
        /// <param name="syncTime">The synchronised time corresponding to the current monotonic time.</param>
        public void ResynchroniseMonotonicNow( MonotonicTime syncTime )
        {
            MonotonicTime monotonicNow = MonotonicTime.now;
            // Example: monotonic now 100 s and syncTime 1000 s give 900 s, so a later monotonic
            // 110 s reads as 1010 s.
            synchronisedTimeDifference = syncTime.TimeSince( monotonicNow );
        }

        /// <summary>
        /// The current monotonic time, synchronised with the last update to 
        /// <see cref="ResynchroniseMonotonicNow(MonotonicTime)"/>
        /// </summary>
        public MonotonicTime now
        {
            get { return MonotonicTime.now.Add(synchronisedTimeDifference); }
        }
    }
}
