/*
 * Tests of ControllerGroup, which runs its callback once every registered controller has finished
 * initialising. ReadyController marks itself ready by setting isInitialised, and it counts the
 * calls to OnInitialisationComplete. The tests show that the flag takes effect only on a later
 * host step, that a group reset clears it, and that a controller registered late keeps the group
 * waiting.
 */
using Game;
using UnityEngine;
using Lanvivia.Pattern;
using Lanvivia.UnityWrapper;
using Xunit;

namespace Tests
{
    public class ReadyController : BaseNotificationController
    {
        public int completions;

        public void ReportReady()
        {
            // The set does not show at once: the test reads false here until the host steps.
            isInitialised = true;
        }

        protected override void OnInitialisationComplete()
        {
            completions++;
        }
    }

    /// <summary>
    /// A second subclass, so the two controllers in a group are of different types.
    /// </summary>
    public class OtherReadyController : ReadyController
    {
    }

    public class ControllerTests : HostTest
    {
        [Fact]
        public void GroupFiresOnceEveryControllerHasInitialisedAndAgainAfterAReset()
        {
            var initialiser = StartScene<GameInitialiser>();
            var first = BaseNotificationObject.Create<ReadyController>(initialiser);
            var second = BaseNotificationObject.Create<OtherReadyController>(initialiser);
            int fired = 0;
            var group = ControllerGroup.Create(() => fired++);
            group.RegisterController(first);
            group.RegisterController(second);

            first.ReportReady();
            Assert.False(first.isInitialised);
            Host.Step();
            Assert.True(first.isInitialised);
            Assert.Equal(1, first.completions);
            Host.Step();
            // Only one of the two controllers has reported, so the callback has not run.
            Assert.Equal(0, fired);
            second.ReportReady();
            Host.Step(2);
            Assert.Equal(1, fired);
            Assert.True(group.allControllersInitialised);

            // Reset clears each registered controller's flag. Reporting again runs the group
            // callback a second time and each controller's OnInitialisationComplete again.
            group.Reset();
            Assert.False(first.isInitialised);
            first.ReportReady();
            second.ReportReady();
            Host.Step(2);

            Assert.Equal(2, fired);
            Assert.Equal(2, second.completions);
        }

        [Fact]
        public void GroupWaitsForAControllerRegisteredAfterTheLastOneReported()
        {
            var initialiser = StartScene<GameInitialiser>();
            var first = BaseNotificationObject.Create<ReadyController>(initialiser);
            var second = BaseNotificationObject.Create<OtherReadyController>(initialiser);
            int fired = 0;
            var group = ControllerGroup.Create(() => fired++);
            group.RegisterController(first);

            first.ReportReady();
            Host.Step();
            // Registering after the only earlier controller has reported keeps the group waiting
            // until the new one reports too.
            group.RegisterController(second);
            Host.Step(2);
            Assert.Equal(0, fired);
            Assert.False(group.allControllersInitialised);
            second.ReportReady();
            Host.Step(2);

            Assert.Equal(1, fired);
        }
    }
}
