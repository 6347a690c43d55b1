/*
 * Tests the class-based and enum-based state machines, and a state that listens for and triggers
 * notifications through the starter's notification manager. RecordingState appends its enter,
 * exit, update and dispose calls to a log shared with the test class, and its next field lets a
 * test make one Update return a follow-up state. A requested state takes over only on the
 * machine's next Update. A state can also move the machine on by returning the next state from
 * Update, while a state that cannot be interrupted externally keeps its place against
 * RequestState.
 */
using System.Collections.Generic;
using Game;
using Lanvivia.Hierarchy;
using Lanvivia.StateManagement;
using Xunit;

namespace Tests
{
    public class RecordingState : BaseState
    {
        public readonly List<string> log;
        public readonly string name;
        /// <summary>
        /// Read through canBeInterruptedExternally; tests set it false to make a state refuse
        /// outside requests.
        /// </summary>
        public bool interruptible = true;
        /// <summary>
        /// Returned by the next Update and cleared at the same time, so each assignment causes a
        /// single transition.
        /// </summary>
        public IState next;

        public RecordingState(List<string> log, string name)
        {
            this.log = log;
            this.name = name;
        }

        public override bool canBeInterruptedExternally => interruptible;

        public override void Enter()
        {
            base.Enter();
            log.Add("enter " + name);
        }

        public override void Exit()
        {
            log.Add("exit " + name);
        }

        public override IState Update()
        {
            log.Add("update " + name);
            IState result = next;
            next = null;
            return result;
        }

        public override void RenderGui()
        {
        }

        /// <summary>
        /// Logged so tests can see that a replaced state is disposed only after the new state has
        /// entered.
        /// </summary>
        public override void Dispose()
        {
            log.Add("dispose " + name);
        }
    }

    public class PingRelayState : BaseNotificationState
    {
        public int received;

        public PingRelayState(IInitialiser initialiser) : base(initialiser)
        {
        }

        public override void Enter()
        {
            base.Enter();
            // received keeps the value of the last ping heard; after the machine is disposed, the
            // test expects this listener to hear nothing more.
            Listen<Ping>(this, ping => received = ping.value);
        }

        public override IState Update()
        {
            // Triggers a ping one higher than the last one received: with 4 received, this sends
            // 5, which this state's own listener also hears.
            Trigger(new Ping { value = received + 1 });
            return null;
        }

        public override void RenderGui()
        {
        }
    }

    public enum Phase
    {
        Idle,
        Running,
        Done
    }

    public class StateMachineTests : HostTest
    {
        /// <summary>
        /// Shared by every RecordingState made through State, so one list shows the interleaved
        /// order across states; xUnit creates a new test class instance for each test, so it starts
        /// empty.
        /// </summary>
        private readonly List<string> log = new List<string>();

        private RecordingState State(string name)
        {
            return new RecordingState(log, name);
        }

        [Fact]
        public void RequestedStateTakesOverOnTheNextUpdate()
        {
            var changes = new List<string>();
            RecordingState first = State("first"), second = State("second");
            // The change callback receives the outgoing state first and the incoming state second.
            var machine = ClassStateMachine.Create(first, (from, to) => changes.Add(((RecordingState)from).name + ">" + ((RecordingState)to).name));

            machine.RequestState(second);
            // A request alone does not switch the state.
            Assert.Same(first, machine.currentState);
            machine.Update();

            Assert.Same(second, machine.currentState);
            // Within one Update: exit the old state, enter the new one, dispose the old one, then
            // update the new one.
            Assert.Equal(new[] { "enter first", "exit first", "enter second", "dispose first", "update second" }, log);
            Assert.Equal(new[] { "first>second" }, changes);
        }

        [Fact]
        public void StateMovesItselfOnButRefusesOutsideRequestsWhileUninterruptible()
        {
            RecordingState first = State("first"), locked = State("locked"), outside = State("outside");
            locked.interruptible = false;
            var machine = ClassStateMachine.Create(first);
            first.next = locked;

            machine.Update();
            machine.RequestState(locked);
            machine.Update();
            // Made while the uninterruptible state is current, so it is refused and locked stays.
            machine.RequestState(outside);
            machine.Update();

            Assert.Same(locked, machine.currentState);
        }

        [Fact]
        public void RequestsQueuedBehindAnUninterruptibleStateAreRefused()
        {
            RecordingState first = State("first"), locked = State("locked"), outside = State("outside");
            locked.interruptible = false;
            var machine = ClassStateMachine.Create(first);

            machine.RequestState(locked);
            // Both requests are queued before a single Update; once locked takes over, the later
            // outside request is dropped and outside is never entered.
            machine.RequestState(outside);
            machine.Update();

            Assert.Same(locked, machine.currentState);
            Assert.DoesNotContain("enter outside", log);
        }

        [Fact]
        public void NotificationStateListensAndTriggersThroughTheStart()
        {
            var initialiser = StartScene<GameInitialiser>();
            var state = BaseNotificationState.Create<PingRelayState>(initialiser);
            var machine = ClassStateMachine.Create(state);
            int heard = 0;
            initialiser.NotificationManager.Listen<Ping>(new Listener(), ping => heard = ping.value);

            initialiser.NotificationManager.Trigger(new Ping { value = 4 });
            machine.Update();
            machine.Dispose();
            initialiser.NotificationManager.Trigger(new Ping { value = 9 });

            // heard ends at 9 from the last trigger, while received stays at 5 from the state's
            // own ping, since the state stopped listening at Dispose.
            Assert.Equal(9, heard);
            Assert.Equal(5, state.received);
        }

        [Fact]
        public void EnumStateMachineChangesOnUpdate()
        {
            var changes = new List<string>();
            var updates = new List<Phase>();
            var machine = EnumStateMachine<Phase>.Create("test", Phase.Idle, (from, to) => changes.Add(from + ">" + to));
            machine.onUpdate += updates.Add;

            machine.RequestState(Phase.Running);
            Assert.Equal(Phase.Idle, machine.currentState);
            machine.Update();
            // The first update applies the request and the second one stays in Running.
            machine.Update();

            Assert.Equal(Phase.Running, machine.currentState);
            Assert.Equal(new[] { "Idle>Running" }, changes);
            // onUpdate reports the state after any change, so both updates report Running.
            Assert.Equal(new[] { Phase.Running, Phase.Running }, updates);
            // The frame of the change is not counted; only the second update adds one frame in the
            // state.
            Assert.Equal(1, machine.numFramesInState);
        }
    }
}
