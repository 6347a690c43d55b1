/*
 * Tests of the timing types under the host clock: MonotonicTime arithmetic and its Unix
 * conversion, its round trip through the Unet serialiser, the fixed offset of
 * MonotonicTimeSynchronisation, and TrustedTime's choice among replies. Host.Step moves the clock
 * that MonotonicTime.now reads, so every elapsed time in these tests is exact.
 */
using System;
using Lanvivia.Networking.PeerToPeer;
using Lanvivia.Networking.PeerToPeer.Unet;
using Lanvivia.Timing;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class ClockTests : HostTest
    {
        [Fact]
        public void MonotonicTimeFollowsTheHostClockAndConverts()
        {
            MonotonicTime before = MonotonicTime.now;
            Host.Step(1.5f);
            MonotonicTime after = MonotonicTime.now;

            // Stepping 1.5 s gives exactly that difference, with no drift.
            Assert.Equal(TimeSpan.FromSeconds(1.5), after - before);
            Assert.Equal(TimeSpan.FromSeconds(1.5), MonotonicTime.TimeUntilNow(before));
            Assert.True(after > before && before < after && after >= after.Subtract(TimeSpan.Zero));
            Assert.Equal(after, before.Add(TimeSpan.FromSeconds(1.5)));
            Assert.Equal(before, after.Subtract(TimeSpan.FromSeconds(1.5)));
            Assert.Equal(1, after.CompareTo(before));

            double unixNow = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
            UnixTime unix = UnixTime.FromSeconds(unixNow);
            // The Unix round trip matches to three decimal places, which is millisecond precision.
            Assert.Equal(unixNow, MonotonicTime.FromUnix(unix).ToUnix().seconds, 3);
        }

        [Fact]
        public void MonotonicTimeReadsBackWhatTheSerialiserWrote()
        {
            // The time is built from a raw tick count. The serialiser writes it into the writer,
            // and the deserialiser reads those bytes back.
            MonotonicTime time = MonotonicTime.Manipulator.FromTicks(TimeSpan.FromSeconds(1234.5).Ticks);
            var writer = new NetworkWriter();
            new UnetSerialiser(writer).Serialise(time);

            var read = new UnetDeserialiser(writer.ToArray()).Deserialise<MonotonicTime>();

            Assert.Equal(time, read);
        }

        [Fact]
        public void SynchronisationOffsetsNowByTheDifferenceAtTheResync()
        {
            var synchronisation = new MonotonicTimeSynchronisation();
            Assert.Equal(MonotonicTime.now, synchronisation.now);

            // The resync fixes an offset of 100 s, and it still holds after two more seconds have
            // passed.
            synchronisation.ResynchroniseMonotonicNow(MonotonicTime.now.Add(TimeSpan.FromSeconds(100)));
            Host.Step(2f);

            Assert.Equal(MonotonicTime.now.Add(TimeSpan.FromSeconds(100)), synchronisation.now);
        }

        [Fact]
        public void TrustedTimeKeepsTheLowestLatencyReply()
        {
            var trustedTime = new TrustedTime();
            double realTime;
            Host.Step(1f);
            // No acquisition has completed yet, so no real time is known.
            Assert.False(trustedTime.TryGetRealTime(out realTime));

            TrustedTime.IAcquisition slow = trustedTime.StartAcquisition();
            Host.Step(0.5f);
            TrustedTime.IAcquisition fast = trustedTime.StartAcquisition();
            Host.Step(0.25f);
            // Traced: fast starts at 1.5 s and replies at 1.75 s, a 0.25 s round trip. Its time
            // becomes 5000 plus half the round trip, 5000.125. Slow took 0.75 s and is ignored,
            // although it replied later.
            fast.Complete(5000);
            slow.Complete(9000);

            Assert.True(trustedTime.TryGetRealTime(out realTime));
            Assert.Equal(5000.125, realTime, 6);
            // One second later the kept time has moved on by the same second.
            Host.Step(1f);
            Assert.True(trustedTime.TryGetRealTime(out realTime));
            Assert.Equal(5001.125, realTime, 6);
            // The synchronised monotonic time agrees with that Unix time to within a millisecond.
            TimeSpan error = trustedTime.synchronisedMonotonicNow - MonotonicTime.FromUnix(UnixTime.FromSeconds(5001.125));
            Assert.InRange(error.TotalMilliseconds, -1, 1);
        }
    }
}
