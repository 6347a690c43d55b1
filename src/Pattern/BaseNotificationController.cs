/*
 * Bases for controllers that are also notification objects, one without and one with a proxy,
 * otherwise alike. Initialisation is tracked by a ControllerInitialisationWrapper created in
 * Setup: a derived class sets isInitialised to true, the wrapper reports completion on a later
 * Update, and OnInitialised then calls the derived OnInitialisationComplete before raising
 * onInitialisationComplete. Reset starts that cycle over, and Dispose drops the wrapper and every
 * subscriber.
 */
using System;
using Lanvivia.Execution;
using Lanvivia.Helper;
using Lanvivia.UnityWrapper;

namespace Lanvivia.Pattern
{
    public abstract class BaseNotificationController : BaseNotificationObject, IController
    {
        private ControllerInitialisationWrapper<BaseNotificationController> initialisationWrapper;

        public event Action<IController> onInitialisationComplete;

        public bool isInitialised
        {
            // False while no wrapper exists, as before Setup.
            get { return (initialisationWrapper != null && initialisationWrapper.isInitialised); }
            // The setter needs the wrapper from Setup; before that it throws
            // NullReferenceException.
            protected set { initialisationWrapper.isInitialised = value; }
        }

        protected BaseNotificationController() : base()
        {
        }

        private void OnInitialised(BaseNotificationController controller)
        {
            // The derived hook runs before outside subscribers, so a controller group learns of
            // completion only after the controller's own completion work.
            OnInitialisationComplete();

            if(onInitialisationComplete != null)
            {
                onInitialisationComplete(controller);
            }
        }

        protected override void Setup(Hierarchy.IInitialiser initialiser)
        {
            base.Setup(initialiser);

            // The wrapper schedules through this object's asynchronous executors and calls back
            // OnInitialised when it completes.
            initialisationWrapper = new ControllerInitialisationWrapper<BaseNotificationController>(this, GetAsynchronousExecutors(), OnInitialised);
        }

        /// <summary>
        /// The initialisation starts over, so the controller completes again once it next reports
        /// itself initialised.
        /// </summary>
        public override void Reset()
        {
            initialisationWrapper.Reset();

            base.Reset();
        }

        public override void Dispose()
        {
            // The wrapper is disposed first, which cancels any pending completion before teardown
            // continues.
            DisposableHelper.DisposeAndMakeDefault(ref initialisationWrapper);

            onInitialisationComplete = null;

            base.Dispose();
        }

        protected abstract void OnInitialisationComplete();
    }

    public abstract class BaseNotificationController<TProxy> : BaseNotificationObject<TProxy>, IController where TProxy : IProxy
    {
        private ControllerInitialisationWrapper<BaseNotificationController<TProxy>> initialisationWrapper;

        public event Action<IController> onInitialisationComplete;

        public bool isInitialised
        {
            get { return (initialisationWrapper != null && initialisationWrapper.isInitialised); }
            // Same rule as the non-generic class: set only after Setup.
            protected set { initialisationWrapper.isInitialised = value; }
        }

        protected BaseNotificationController() : base()
        {
        }

        private void OnInitialised(BaseNotificationController<TProxy> controller)
        {
            OnInitialisationComplete();

            if(onInitialisationComplete != null)
            {
                onInitialisationComplete(controller);
            }
        }

        public override void Setup(Hierarchy.IInitialiser initialiser, TProxy proxy)
        {
            base.Setup(initialiser, proxy);

            initialisationWrapper = new ControllerInitialisationWrapper<BaseNotificationController<TProxy>>(this, GetAsynchronousExecutors(), OnInitialised);
        }

        public override void Reset()
        {
            initialisationWrapper.Reset();

            base.Reset();
        }

        public override void Dispose()
        {
            DisposableHelper.DisposeAndMakeDefault(ref initialisationWrapper);

            onInitialisationComplete = null;

            base.Dispose();
        }

        protected abstract void OnInitialisationComplete();
    }
}
