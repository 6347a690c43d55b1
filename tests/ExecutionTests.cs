/*
 * Checks how behaviours and executors run their per-frame work: registered updates, deferred
 * actions, update and coroutine executors, and work queued from other threads. Each test builds a
 * scene with a counting behaviour, starts work through it or through the execution manager, and
 * steps the host to count runs and callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Game;
using Lanvivia;
using Lanvivia.Execution;
using Lanvivia.Hierarchy;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CountingBehaviour : UnityBehaviour
    {
        public int updates;
        /// <summary>
        /// With the default of int.MaxValue, the counter keeps updating until it is unregistered.
        /// </summary>
        public int finishAfter = int.MaxValue;

        /// <summary>
        /// Counts every call and reports Finished once the count reaches finishAfter, which ends
        /// its registration.
        /// </summary>
        public override UpdateState OnUpdate()
        {
            updates++;
            return updates >= finishAfter ? UpdateState.Finished : UpdateState.Updating;
        }
    }

    public class ExecutionTests : HostTest
    {
        private static CountingBehaviour CreateCounter()
        {
            StartScene<GameInitialiser>();
            return HierarchyHelper.CreateGameObjectWithComponent<CountingBehaviour>("Counter");
        }

        [Fact]
        public void RegisteredUpdateRunsEachFrameUntilFinished()
        {
            var counter = CreateCounter();
            counter.finishAfter = 3;

            counter.RegisterForUpdate(UpdateType.Update);
            // Five steps are given, but updating stops after the third, when the count reaches
            // finishAfter 3.
            Host.Step(5);

            Assert.Equal(3, counter.updates);
            // Finishing removes the registration without a call to UnregisterForUpdate.
            Assert.False(counter.IsRegisteredForUpdate(UpdateType.Update));
        }

        [Fact]
        public void UnregisteredUpdateStops()
        {
            var counter = CreateCounter();
            counter.RegisterForUpdate(UpdateType.Update);
            Host.Step(2);

            counter.UnregisterForUpdate(UpdateType.Update);
            Host.Step(2);

            // The two steps after unregistering add no updates.
            Assert.Equal(2, counter.updates);
            Assert.False(counter.IsRegisteredForUpdate(UpdateType.Update));
        }

        [Fact]
        public void DeferredExecutionRunsOnceOnTheNextTick()
        {
            var counter = CreateCounter();
            int runs = 0;

            counter.GetAsynchronousExecutors().DeferExecution(() => runs++);
            // A deferred action does not run at the call, and of the next three steps only one
            // runs it.
            Assert.Equal(0, runs);
            Host.Step(3);

            Assert.Equal(1, runs);
        }

        [Fact]
        public void CancelledUpdateExecutorStopsAndCanBeDisposed()
        {
            var counter = CreateCounter();
            int runs = 0, cancels = 0;
            var callbacks = new UpdateExecutor.Callbacks(() => { runs++; return UpdateState.Updating; });
            callbacks.onCancel += executor => cancels++;
            var updateExecutor = UpdateExecutor.Create(callbacks);
            counter.GetAsynchronousExecutors().StartExecutor(updateExecutor);
            Host.Step();

            // Cancel returns true for a running executor, and the step after it no longer runs the
            // update callback.
            Assert.True(updateExecutor.Cancel());
            Host.Step();
            updateExecutor.Dispose();

            Assert.Equal(1, runs);
            Assert.Equal(1, cancels);
            Assert.False(updateExecutor.IsExecuting);
        }

        /// <summary>
        /// Records the frame count once per step and yields, so count is the number of frames
        /// recorded.
        /// </summary>
        private static IEnumerator Steps(List<int> frames, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                frames.Add(Time.frameCount);
                yield return null;
            }
        }

        [Fact]
        public void CoroutineExecutorCompletesOrIsCancelled()
        {
            var counter = CreateCounter();
            var frames = new List<int>();
            var outcomes = new List<string>();
            var callbacks = new CoroutineExecutor.Callbacks();
            callbacks.onComplete += executor => outcomes.Add("complete");
            callbacks.onCancel += executor => outcomes.Add("cancel");

            var finishing = CoroutineExecutor.Create(Steps(frames, 2), callbacks);
            counter.GetAsynchronousExecutors().StartExecutor(finishing);
            Host.Step(3);
            var cancelled = CoroutineExecutor.Create(Steps(frames, 10), callbacks);
            counter.GetAsynchronousExecutors().StartExecutor(cancelled);
            // The second coroutine is cancelled before any further step.
            cancelled.Cancel();
            Host.Step(2);

            // Both coroutines add to the shared list: the finishing one adds frames 1 and 2, and
            // the cancelled one adds only frame 4.
            Assert.Equal(new[] { 1, 2, 4 }, frames.ToArray());
            // One callbacks object serves both executors, so the outcomes list gets one entry from
            // each, in order.
            Assert.Equal(new[] { "complete", "cancel" }, outcomes.ToArray());
            Assert.False(finishing.IsExecuting);
            Assert.False(cancelled.IsExecuting);
        }

        [Fact]
        public void CoroutineThatEndsAtOnceCompletes()
        {
            var counter = CreateCounter();
            int completions = 0;
            var callbacks = new CoroutineExecutor.Callbacks();
            callbacks.onComplete += executor => completions++;
            // With a count of 0, the coroutine yields nothing and ends on its first move.
            var executor = CoroutineExecutor.Create(Steps(new List<int>(), 0), callbacks);

            counter.GetAsynchronousExecutors().StartExecutor(executor);
            Host.Step();

            Assert.Equal(1, completions);
            Assert.False(executor.IsExecuting);
        }

        [Fact]
        public void WorkQueuedFromAWorkerThreadRunsOnTheMainThreadLater()
        {
            ExecutionManager executionManager = StartScene<GameInitialiser>().ExecutionManager;
            int mainThread = Thread.CurrentThread.ManagedThreadId;
            int ranOn = -1;

            var worker = new Thread(() => executionManager.EnqueueExecution(() => ranOn = Thread.CurrentThread.ManagedThreadId));
            worker.Start();
            // Join makes sure the enqueue has happened before the check that the work has not run
            // yet.
            worker.Join();
            Assert.Equal(-1, ranOn);
            Host.Step();

            // The queued action runs during the step, on the thread that steps the host.
            Assert.Equal(mainThread, ranOn);
        }
    }
}
