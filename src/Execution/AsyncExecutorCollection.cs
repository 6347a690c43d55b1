/*
 * Starts executors on a shared execution handler and tracks the ones still running. Each started
 * executor gets this collection's handlers on all four outcome callbacks, and every handler
 * removes the executor from the tracked set. Reset cancels whatever is left and drops the set.
 * Dispose calls Reset and also releases the handler.
 */
using System;
using Lanvivia.Collections.Generic;
using Lanvivia.Hierarchy;

namespace Lanvivia.Execution
{
    public class AsyncExecutorCollection : IDisposable
    {
        private UnityAsyncExecution executionHandler;
        private DeferredHashSet<IAsyncExecutor> executors;

        public AsyncExecutorCollection()
        {
            // Resolved once from the hierarchy root; every executor this collection starts runs on
            // it.
            executionHandler = HierarchyHelper.GetChildOfLanviviaRoot<UnityAsyncExecution>();
        }

        public void Reset()
        {
            if (executors != null)
            {
                // Cancelling can raise onCancel, which calls Remove on this set while it is being
                // enumerated. Acquire and Release bracket the loop around those removals.
                executors.Acquire();

                foreach (var executor in executors)
                {
                    CancelExecutor(executor);
                }

                executors.Release();
                // The set is recreated by the next AddExecutor. OnCancelExecutor checks for null
                // because cancellations can be reported after this point.
                executors = null;
            }
        }

        public void Dispose()
        {
            Reset();
            executionHandler = null;
        }

        public IAsyncExecutor DeferExecution(Action action, UpdateType updateType = UpdateType.Update)
        {
            // Returns Finished after the first call, so the action runs once on the chosen update
            // type and the executor then completes.
            UpdateDelegate updateDelegate = delegate
            {
                action();
                return UpdateState.Finished;
            };

            var executorCallbacks = new UpdateExecutor.Callbacks(updateDelegate);

            var updateExecutor = UpdateExecutor.Create(executorCallbacks, updateType);

            StartExecutor(updateExecutor);

            return updateExecutor;
        }

        public void StartExecutor<TExecutor>(TExecutor executor) where TExecutor : BaseExecutor<TExecutor>
        {
            // BeginExecution is protected on BaseExecutor; the nested Manipulator is what lets
            // this class call it.
            var manipulator = new BaseExecutor<TExecutor>.Manipulator(executor);

            // Callbacks are attached before execution begins, so an executor that finishes
            // straight away is still removed from the set.
            AddExecutor(executor);

            manipulator.BeginExecution(executionHandler);
        }

        public void CancelExecutor(IAsyncExecutor executor)
        {
            executor.Cancel();
        }

        private void AddExecutor<TExecutor>(TExecutor executor) where TExecutor : BaseExecutor<TExecutor>
        {
            var callbacks = executor.callbacks;
            callbacks.onCancel += OnCancelExecutor;
            callbacks.onComplete += OnCompleteExecutor;
            callbacks.onFailed += OnFailedExecutor;
            callbacks.onException += OnExceptionExecutor;

            if (executors == null)
            {
                executors = new DeferredHashSet<IAsyncExecutor>();
            }

            executors.Add(executor);
        }

        private void OnCompleteExecutor<TExecutor>(TExecutor executor) where TExecutor : BaseExecutor<TExecutor>
        {
            executors.Remove(executor);
        }

        private void OnCancelExecutor<TExecutor>(TExecutor executor) where TExecutor : BaseExecutor<TExecutor>
        {
            if (executors != null)
            {
                executors.Remove(executor);
            }
        }

        private void OnFailedExecutor<TExecutor>(TExecutor executor, IError error) 
            where TExecutor : BaseExecutor<TExecutor>
        {
            executors.Remove(executor);
        }

        private void OnExceptionExecutor<TExecutor>(TExecutor executor, Exception exception) where TExecutor : BaseExecutor<TExecutor>
        {
            executors.Remove(executor);
        }
    }
}
