/*
 * Tracks one controller's initialisation as a three-state machine and reports completion one
 * Update after the controller declares itself initialised. Setting isInitialised to true from
 * Uninitialised moves to Initialising and schedules HandleInitialisationComplete; that callback
 * moves to Initialised and raises onInitialised with the controller. Setting it to false, Reset
 * and Dispose all cancel any pending callback and return to Uninitialised.
 */
using System;

using Lanvivia.Execution;
using Lanvivia.Helper;

namespace Lanvivia.Pattern
{
    public class ControllerInitialisationWrapper<TController> : IDisposable where TController : IController
    {
        private enum State
        {
            Uninitialised,
            Initialising,
            Initialised
        }

        private TController controller;
        private AsyncExecutorCollection asyncExecutors;
        private IAsyncExecutor completionHandle;

        private State state;

        public event Action<TController> onInitialised;

        public bool isInitialised
        {
            get { return (state == State.Initialised); }
            set
            {
                if(value)
                {
                    // A true set while Initialising or Initialised does nothing, so repeated sets
                    // never schedule a second completion.
                    if(state == State.Uninitialised)
                    {
                        state = State.Initialising;
                        completionHandle = asyncExecutors.DeferExecution(HandleInitialisationComplete, UpdateType.Update);
                    }
                }
                else
                {
                    state = State.Uninitialised;
                    HandleHelper.CancelAndMakeDefault(ref completionHandle);
                }
            }
        }

        public ControllerInitialisationWrapper(TController controller, AsyncExecutorCollection asyncExecutors, Action<TController> onInitialised)
        {
            this.controller = controller;
            this.asyncExecutors = asyncExecutors;
            this.onInitialised += onInitialised;
        }

        private void HandleInitialisationComplete()
        {
            state = State.Initialised;
            // The handle is cleared because the deferred call has run, leaving nothing to cancel.
            completionHandle = null;

            if(onInitialised != null)
            {
                onInitialised(controller);
            }
        }
        
        public void Reset()
        {
            HandleHelper.CancelAndMakeDefault(ref completionHandle);
            state = State.Uninitialised;
        }

        public void Dispose()
        {
            HandleHelper.CancelAndMakeDefault(ref completionHandle);
            // Dispose also drops the controller, executors and subscribers, so the wrapper cannot
            // be used again.
            controller = default(TController);
            asyncExecutors = null;
            state = State.Uninitialised;
            
            onInitialised = null;
        }
    }
}
