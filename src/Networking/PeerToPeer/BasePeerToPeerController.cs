/*
 * Base for ScriptableObject controllers that use the peer-to-peer services and finish initialising
 * asynchronously. Create makes an instance and runs Setup. Setup builds a
 * ControllerInitialisationWrapper from the subclass's asynchronous executors and adds the caller's
 * callback to it. When the wrapper reports completion, the subclass's OnInitialisationComplete
 * runs first, then the public onInitialisationComplete event.
 */
using System;
using UnityEngine;
using Lanvivia.Hierarchy;
using Lanvivia.Pattern;
using Lanvivia.Helper;


namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BasePeerToPeerController : BasePeerToPeerObject, IPeerToPeerController
    {
        /// <summary>A wrapper that performs the logic for asynchronous initialisation.</summary>
        protected ControllerInitialisationWrapper<BasePeerToPeerController> initialisationWrapper;

        protected BasePeerToPeerController() : base()
        {
            // Do nothing
        }

        #region IController Implementation
        public event Action<IController> onInitialisationComplete;

        public bool isInitialised
        {
            // Reads false before Setup creates the wrapper and after Dispose clears it. The setter
            // needs the wrapper to exist.
            get { return (initialisationWrapper != null) && initialisationWrapper.isInitialised; }
            protected set { initialisationWrapper.isInitialised = value; }
        }

        private void OnInitialised(BasePeerToPeerController controller)
        {
            OnInitialisationComplete();
            if (onInitialisationComplete != null)
            {
                onInitialisationComplete(controller);
            }
        }
        #endregion
        #region Virtual Methods
        protected override void Setup(IInitialiser initialiser)
        {
            base.Setup(initialiser);
            // Each Setup replaces any earlier wrapper with a fresh one.
            initialisationWrapper = new ControllerInitialisationWrapper<BasePeerToPeerController>(this, GetAsynchronousExecutors(), OnInitialised);
            return;
        }

        protected abstract void OnInitialisationComplete();

        protected virtual void Setup(IInitialiser initialiser, Action<BasePeerToPeerController> onInitialised)
        {
            Setup(initialiser);
            // The caller's callback goes on the wrapper's own event, not on the public
            // onInitialisationComplete event.
            initialisationWrapper.onInitialised += onInitialised;

            return;
        }

        public override void Reset()
        {
            base.Reset();
            initialisationWrapper.Reset();
        }

        public override void Dispose()
        {
            // The wrapper is disposed and event subscribers are cleared before the base disposes.
            DisposableHelper.DisposeAndMakeDefault(ref initialisationWrapper);
            onInitialisationComplete = null;

            base.Dispose();
        }
        #endregion
        #region Static Methods
        public static TController Create<TController>(IInitialiser initialiser, Action<BasePeerToPeerController> onInitialised)
            where TController : BasePeerToPeerController
        {
            TController controller = ScriptableObject.CreateInstance<TController>();
            controller.Setup(initialiser, onInitialised);
            return controller;
        }
        #endregion
    }
}
