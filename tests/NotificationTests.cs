/*
 * Checks how the notification manager delivers notifications to listeners. It covers priority
 * order, exact type matching, filters, stopping listeners, changes made during a trigger, and a
 * trigger that throws. Listener is an empty marker used as the key for each subscription.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using Lanvivia.NotificationManagement;
using Xunit;

namespace Tests
{
    public class Ping : BaseNotification
    {
        public int value;
    }

    /// <summary>
    /// A subclass of Ping, used to show that Ping listeners do not receive it.
    /// </summary>
    public class LoudPing : Ping
    {
    }

    public class Listener : INotificationListener
    {
    }

    public class NotificationTests : HostTest
    {
        /// <summary>
        /// Records its name on each call, with a priority that sets where it runs among the other
        /// triggers.
        /// </summary>
        private class RecordingTrigger : BaseNotificationTrigger<Ping>
        {
            private readonly List<string> calls;
            private readonly string name;

            public RecordingTrigger(List<string> calls, string name, int priority) : base(priority)
            {
                this.calls = calls;
                this.name = name;
            }

            public override void Invoke(INotification notification)
            {
                calls.Add(name);
            }
        }

        [Fact]
        public void ListenersReceiveTheirExactTypeByPriorityUntilStopped()
        {
            NotificationManager notifications = StartScene<GameInitialiser>().NotificationManager;
            var calls = new List<string>();
            Listener low = new Listener(), high = new Listener(), action = new Listener(), filtered = new Listener();

            notifications.Listen(low, new RecordingTrigger(calls, "low", -3));
            notifications.Listen(high, new RecordingTrigger(calls, "high", 5));
            notifications.Listen<Ping>(action, ping => calls.Add("action " + ping.value));
            notifications.Listen<Ping>(filtered, ping => calls.Add("even " + ping.value), ping => ping.value % 2 == 0);

            notifications.Trigger(new Ping { value = 1 });
            notifications.Trigger(new LoudPing { value = 2 });
            // Ping 1 runs priority 5 first, then the action, then priority -3. The filter skips
            // the odd value, and the LoudPing reaches no one because listeners match the exact
            // type.
            Assert.Equal(new[] { "high", "action 1", "low" }, calls.ToArray());

            calls.Clear();
            notifications.StopListener<Ping>(high);
            Assert.False(notifications.IsListening<Ping>(high));
            Assert.True(notifications.IsListening<Ping>(low));
            notifications.Trigger(new Ping { value = 4 });
            Assert.Equal("low", calls[2]);
            // Both the action and the filter take value 4, in no fixed order between them, so they
            // are sorted before comparing. Low priority still comes last.
            Assert.Equal(new[] { "action 4", "even 4" }, calls.GetRange(0, 2).OrderBy(call => call).ToArray());
        }

        [Fact]
        public void ListenersAddedOrStoppedDuringATriggerTakeEffectAfterIt()
        {
            NotificationManager notifications = StartScene<GameInitialiser>().NotificationManager;
            var calls = new List<string>();
            Listener first = new Listener(), second = new Listener(), late = new Listener();
            // At priority 1, this trigger runs before second, which is added without a priority.
            notifications.Listen(first, new NotificationTriggerAction<Ping>(ping =>
            {
                calls.Add("first");
                notifications.StopListener(second);
                notifications.Listen<Ping>(late, _ => calls.Add("late"));
            }, 1));
            notifications.Listen<Ping>(second, ping => calls.Add("second"));

            // Changes made inside the trigger wait until it ends, so second is still called this
            // time and late is not.
            notifications.Trigger(new Ping());
            notifications.StopListener(first);
            // This time second is gone and late is in, which gives first, second, late overall.
            notifications.Trigger(new Ping());

            Assert.Equal(new[] { "first", "second", "late" }, calls.ToArray());
        }

        [Fact]
        public void ListenersStoppedAfterAThrowingTriggerAreRemoved()
        {
            NotificationManager notifications = StartScene<GameInitialiser>().NotificationManager;
            var calls = new List<string>();
            Listener thrower = new Listener(), kept = new Listener();
            notifications.Listen(thrower, new NotificationTriggerAction<Ping>(ping => throw new System.InvalidOperationException(), 1));
            notifications.Listen<Ping>(kept, ping => calls.Add("kept"));

            // The thrower runs first and its exception ends the trigger, so kept is not called
            // this time.
            Assert.Throws<System.InvalidOperationException>(() => notifications.Trigger(new Ping()));
            notifications.StopListener(thrower);
            notifications.Trigger(new Ping());

            // Stopping the thrower after the throw still takes effect, so the next trigger reaches
            // only kept.
            Assert.Equal(new[] { "kept" }, calls.ToArray());
        }
    }
}
