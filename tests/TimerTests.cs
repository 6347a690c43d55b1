/*
 * Checks the timing manager's timers by starting them and stepping the host in quarter-second
 * frames, logging each callback with the number of frames since the timers started. The tests
 * cover one-shot, finite-repeat and infinite-repeat timers, catching up on missed periods within
 * one long frame, pausing an update-dependent timer, and cancelling from inside callbacks. Each
 * expected log entry is an expiry time divided by the frame length.
 */
using System;
using System.Collections.Generic;
using Game;
using Lanvivia.Timing;
using Lanvivia.Timing.Timer;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TimerTests : HostTest
    {
        /// <summary>
        /// Frame length in seconds, so an expiry at 0.75 s is logged at frame 3.
        /// </summary>
        private const float Frame = 0.25f;
        private readonly List<string> events = new List<string>();
        private TimingManager timing;

        public TimerTests()
        {
            // Each test starts the scene afresh and takes the timing manager from it.
            timing = StartScene<GameInitialiser>().TimingManager;
        }

        /// <summary>
        /// Records the event with the number of frames since the timers started.
        /// </summary>
        private void Record(string name)
        {
            // Frames are counted from startFrame, which tests set just before starting their
            // timers.
            events.Add(name + " " + (Time.frameCount - startFrame));
        }

        private int startFrame;

        [Fact]
        public void TimersExpireRepeatFinishAndCancel()
        {
            var oneShot = new OneShotTimer(TimeSpan.FromSeconds(0.5), new OneShotTimer.Callbacks(timer => Record("one-shot")));
            // With a count of 1 it fires at 0.75 s and again at 1.5 s, and reports done in the
            // same frame as the second firing.
            var finite = new FiniteRepeatTimer(TimeSpan.FromSeconds(0.75), 1, new FiniteRepeatTimer.Callbacks(timer => Record("finite"), timer => Record("finite done")));
            var infinite = new InfiniteRepeatTimer(TimeSpan.FromSeconds(1), new InfiniteRepeatTimer.Callbacks(timer => Record("infinite"), timer => Record("infinite cancelled")));
            startFrame = Time.frameCount;
            timing.StartTimer(oneShot);
            timing.StartTimer(finite);
            timing.StartTimer(infinite);

            Host.Step(1, Frame);
            Assert.Empty(events);
            // The remaining time counts down by exactly one frame length.
            Assert.Equal(TimeSpan.FromSeconds(0.25), oneShot.timeRemaining);
            Host.Step(7, Frame);
            // Cancelled after frame 8, the frame in which it fired for the second time, so its
            // cancel callback is also logged at 8.
            infinite.Cancel();
            Host.Step(8, Frame);

            Assert.Equal(new[] { "one-shot 2", "finite 3", "infinite 4", "finite 6", "finite done 6", "infinite 8", "infinite cancelled 8" }, events);
        }

        [Fact]
        public void LateFrameCatchesUpEveryMissedPeriodFromThePreviousExpiry()
        {
            int expiries = 0;
            var infinite = new InfiniteRepeatTimer(TimeSpan.FromSeconds(0.5), new InfiniteRepeatTimer.Callbacks(timer => expiries++));
            timing.StartTimer(infinite);
            // The end of the first period, 0.5 s after the start.
            MonotonicTime firstExpiry = infinite.expiryTime;

            // One 1.75 s frame passes the expiries at 0.5, 1.0 and 1.5 s; each one is called back,
            // and each next expiry is counted from the previous expiry, not from the frame time.
            Host.Step(1.75f);

            Assert.Equal(3, expiries);
            Assert.Equal(TimeSpan.FromSeconds(1.5), infinite.expiryTime.TimeSince(firstExpiry));
        }

        [Fact]
        public void PausedUpdateDependentTimerStopsCountingWithoutHoldingBackOthers()
        {
            var paused = new UpdateDependentTimer(TimeSpan.FromSeconds(0.5), new UpdateDependentTimer.Callbacks(timer => Record("paused")));
            var later = new OneShotTimer(TimeSpan.FromSeconds(1), new OneShotTimer.Callbacks(timer => Record("later")));
            startFrame = Time.frameCount;
            timing.StartTimer(paused);
            timing.StartTimer(later);

            Host.Step(1, Frame);
            // Paused with 0.25 s left after one frame.
            paused.PauseTimer(true);
            Host.Step(4, Frame);
            // Four paused frames leave the remaining time unchanged, while the unpaused one-shot
            // still fires at 1 s.
            Assert.Equal(TimeSpan.FromSeconds(0.25), paused.timeRemaining);
            Assert.Equal(new[] { "later 4" }, events);

            paused.PauseTimer(false);
            // The last 0.25 s runs out in this frame, frame 6.
            Host.Step(1, Frame);

            Assert.Equal(new[] { "later 4", "paused 6" }, events);
        }
    
        [Fact]
        public void CancelInsideAnExpiryCallbackStopsTheTimerForGood()
        {
            InfiniteRepeatTimer second = null;
            var selfCancelling = new InfiniteRepeatTimer(TimeSpan.FromSeconds(0.5), new InfiniteRepeatTimer.Callbacks(timer =>
            {
                Record("self");
                // The count is 2 at the second firing, so the timer cancels itself at 1 s and its
                // cancel callback follows at once.
                if (events.Count == 2)
                {
                    timer.Cancel();
                }
            }, timer => Record("self cancelled")));
            // At 0.625 s this expires in frame 3, the same frame as second's 0.75 s expiry; being
            // earlier, it runs first and cancels second before second can fire.
            var canceller = new OneShotTimer(TimeSpan.FromSeconds(0.625), new OneShotTimer.Callbacks(timer => second.Cancel()));
            second = new InfiniteRepeatTimer(TimeSpan.FromSeconds(0.75), new InfiniteRepeatTimer.Callbacks(timer => Record("second")));
            startFrame = Time.frameCount;
            timing.StartTimer(selfCancelling);
            timing.StartTimer(canceller);
            timing.StartTimer(second);

            Host.Step(8, Frame);

            Assert.Equal(new[] { "self 2", "self 4", "self cancelled 4" }, events);
            // No timer is left scheduled after the cancellations.
            Assert.Empty(new TimingManager.DebugInfo(timing).timersByExpiryTime);
        }
    }
}
