/*
 * Estimates a remote real clock from timed round trips. StartAcquisition records the steady start
 * time in a handle, and calling Complete on that handle with the remote reading runs
 * EndAcquisition. EndAcquisition keeps the estimate from the lowest-latency exchange, while
 * letting older exchanges age by a drift allowance. The accepted offset is stored as
 * SteadyDifference, which TryGetRealTime adds to the steady clock. Each completion then
 * resynchronises the MonotonicTime source behind synchronisedMonotonicNow.
 */
namespace Lanvivia.Timing
{
    public class TrustedTime : IMonotonicTimeSynchronisation
    {
        public interface IAcquisition
        {
            void Complete( double acquiredTime );
        }

        private class AcquisitionHandle : IAcquisition
        {
            public readonly TrustedTime Owner;
            public readonly double Time;
            public AcquisitionHandle( TrustedTime trustedTime, double startTime)
            {
                this.Time = startTime;
                this.Owner = trustedTime;
            }

            public void Complete( double acquiredTime )
            {
                Owner.EndAcquisition( Time, acquiredTime );
            }
        }

        /// <summary>
        /// Allowance added to the best offset for each second of steady time since that offset was
        /// accepted.
        /// </summary>
        const double MaximumDriftRate = 6.944444444444444e-05;
        /// <summary>
        /// Round trips longer than this many seconds are ignored.
        /// </summary>
        const double MaximumAcquisitionDuration = 30;

        public double SteadyDifference { get; private set; }

        double minimumAcquisitionOffsetSteadyTime;
        /// <summary>
        /// Infinity makes the first valid acquisition always win the comparison below.
        /// </summary>
        double minimumAcquisitionOffset = double.PositiveInfinity;

        MonotonicTimeSynchronisation monotonicTimeSynchronisation = new MonotonicTimeSynchronisation();

        private void EndAcquisition(double startSteadyTime, double acquiredRemoteTime)
        {
            lock( this ) {
                double now = SteadyTime.Now;
                double endSteadyTime = now;

                double duration = endSteadyTime - startSteadyTime;

                if( duration <= MaximumAcquisitionDuration) { // valid
                    // Assumes the remote reading was taken halfway through the round trip.
                    double offset = duration / 2;

                    double lastAcquisitionDelta = now - minimumAcquisitionOffsetSteadyTime;

                    double theoreticalDriftFromLastRead = MaximumDriftRate * lastAcquisitionDelta;
                    // Example: a best offset of 0.2 s accepted 1000 s ago gives a limit of 0.2 +
                    // 1000 × MaximumDriftRate ≈ 0.269 s. A new round trip of 0.5 s, an offset of
                    // 0.25 s, falls under that limit and replaces it.
                    double maximumAcquisitionOffset = minimumAcquisitionOffset + theoreticalDriftFromLastRead;

                    if( offset < maximumAcquisitionOffset ) { // better latency
                        double safeRemoteTime = acquiredRemoteTime + offset;

                        SteadyDifference = safeRemoteTime - now;

                        this.minimumAcquisitionOffset = offset;
                        this.minimumAcquisitionOffsetSteadyTime = now;
                    }
                }

                double updatedTime;
                // Runs whether or not the new reading was accepted, so the monotonic source is
                // realigned with the current estimate on every completion.
                if (TryGetRealTime(out updatedTime))
                {
                    UnixTime realUtcTime = UnixTime.FromSeconds(updatedTime);
                    MonotonicTime realNow = MonotonicTime.FromUnix(realUtcTime);

                    monotonicTimeSynchronisation.ResynchroniseMonotonicNow(realNow);
                }                
            }
        }

        public IAcquisition StartAcquisition()
        {
            return new AcquisitionHandle(this, SteadyTime.Now);
        }

        public bool TryGetRealTime(out double realTime)
        {
            // The timestamp is set only when an acquisition is accepted. Until then no real time
            // is reported and false is returned.
            if( minimumAcquisitionOffsetSteadyTime > 0) {
                double now = SteadyTime.Now;
                realTime = now + SteadyDifference;
                return true;
            }
            else {
                realTime = 0;
                return false;
            }            
        }

        public MonotonicTime synchronisedMonotonicNow
        {
            get { return monotonicTimeSynchronisation.now; }
        }
    }
}
