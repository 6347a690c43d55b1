/*
 * Each update registration becomes an executor, started in an executor collection made on first
 * use and kept in a map by update type, so at most one executor per type is running at a time.
 * Unregistering cancels the executor; Reset and Dispose empty the map and then reset or dispose
 * the collection.
 */
using System;
using Lanvivia.Collections.Generic;
using Lanvivia.Execution;
using Lanvivia.Helper;

namespace Lanvivia.UnityWrapper
{
    /// <summary>
    /// Holds an owner's executors, made on first use, and the update executors that call the
    /// owner's OnUpdate, OnLateUpdate or OnFixedUpdate each frame until it returns Finished or is
    /// unregistered.
    /// </summary>
    public class ObjectWrapper<TOwner> : IDisposable where TOwner : IObjectWrapperEvents
    {
        private AsyncExecutorCollection asynchronousExecutors;
        /// <summary>
        /// Keeps the last executor of each type; an entry whose executor stopped executing stays
        /// until it is replaced or removed, and IsRegisteredForUpdate counts it as not registered.
        /// </summary>
        private readonly Dictionary<UpdateType, UpdateExecutor> updateExecutors = new Dictionary<UpdateType, UpdateExecutor>();

        /// <summary>
        /// The owner is not kept; RegisterForUpdate takes it again on each call.
        /// </summary>
        public ObjectWrapper(TOwner owner)
        {
        }

        /// <summary>
        /// Made on first access, so a wrapper whose executors are never used never allocates the
        /// collection.
        /// </summary>
        public AsyncExecutorCollection AsynchronousExecutors
        {
            get
            {
                if (asynchronousExecutors == null)
                {
                    asynchronousExecutors = new AsyncExecutorCollection();
                }

                return asynchronousExecutors;
            }
        }

        /// <summary>
        /// Throws only while this type's executor is still executing; one that has stopped is
        /// replaced by a new executor.
        /// </summary>
        public void RegisterForUpdate(UpdateType updateType, TOwner owner)
        {
            if (IsRegisteredForUpdate(updateType))
            {
                throw new InvalidOperationException("Already registered for " + updateType);
            }

            UpdateDelegate updateDelegate;
            switch (updateType)
            {
                case UpdateType.LateUpdate:
                    updateDelegate = owner.OnLateUpdate;
                    break;
                case UpdateType.FixedUpdate:
                    updateDelegate = owner.OnFixedUpdate;
                    break;
                // Any type other than LateUpdate and FixedUpdate, Update included, calls OnUpdate.
                default:
                    updateDelegate = owner.OnUpdate;
                    break;
            }

            var executor = UpdateExecutor.Create(updateDelegate, updateType);
            updateExecutors[updateType] = executor;
            AsynchronousExecutors.StartExecutor(executor);
        }

        public bool IsRegisteredForUpdate(UpdateType updateType)
        {
            UpdateExecutor executor;
            return updateExecutors.TryGetValue(updateType, out executor) && executor.IsExecuting;
        }

        public void UnregisterForUpdate(UpdateType updateType)
        {
            if (IsRegisteredForUpdate(updateType))
            {
                // Only a running executor is cancelled; the entry is removed either way, so a
                // stopped one is dropped too.
                updateExecutors[updateType].Cancel();
            }

            updateExecutors.Remove(updateType);
        }

        /// <summary>
        /// Cancels every executor still running, update registrations included.
        /// </summary>
        public void Reset()
        {
            // Afterwards IsRegisteredForUpdate is false for every type, whatever the collection's
            // Reset does with the executors.
            updateExecutors.Clear();

            if (asynchronousExecutors != null)
            {
                asynchronousExecutors.Reset();
            }
        }

        public void Dispose()
        {
            // Dropping the entries makes IsRegisteredForUpdate false for every type after
            // disposal.
            updateExecutors.Clear();

            DisposableHelper.DisposeAndMakeDefault(ref asynchronousExecutors);
        }
    }
}
