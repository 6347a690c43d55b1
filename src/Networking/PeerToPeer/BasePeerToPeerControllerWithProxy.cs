/*
 * Does for proxy-driven controllers what BasePeerToPeerController does: Setup stores the
 * initialiser and proxy through the base class, then builds a ControllerInitialisationWrapper.
 * Completion runs OnInitialisationComplete first and then the public event. Instances come from a
 * generic Create or from a Create that names the class as a string.
 */
using System;
using UnityEngine;
using Lanvivia.Hierarchy;
using Lanvivia.Pattern;
using Lanvivia.Helper;


namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BasePeerToPeerControllerWithProxy<TProxy> :
        BasePeerToPeerObjectWithProxy<TProxy>,
        IPeerToPeerController
        where TProxy : IProxy
    {
        /// <summary>A wrapper that performs the logic for asynchronous initialisation.</summary>
        protected ControllerInitialisationWrapper<BasePeerToPeerControllerWithProxy<TProxy>> initialisationWrapper;

        protected BasePeerToPeerControllerWithProxy() : base()
        {
            // Do nothing
        }

        #region IController Implementation
        public event Action<IController> onInitialisationComplete;

        public bool isInitialised
        {
            // Reads false before Setup and after Dispose. The setter dereferences the wrapper.
            get { return (initialisationWrapper != null) && initialisationWrapper.isInitialised; }
            protected set { initialisationWrapper.isInitialised = value; }
        }

        private void OnInitialised(BasePeerToPeerControllerWithProxy<TProxy> controller)
        {
            OnInitialisationComplete();
            if (onInitialisationComplete != null)
            {
                onInitialisationComplete(controller);
            }
        }
        #endregion
        #region Virtual Methods
        protected override void Setup(IInitialiser initialiser, TProxy proxy)
        {
            base.Setup(initialiser, proxy);
            // base.Setup reaches BasePeerToPeerObjectWithProxy's two-argument Setup, which calls
            // BasePeerToPeerObject.Setup directly, so the sealed, throwing one-argument Setup is
            // never hit.
            initialisationWrapper = new ControllerInitialisationWrapper<BasePeerToPeerControllerWithProxy<TProxy>>(this, GetAsynchronousExecutors(), OnInitialised);
            return;
        }

        protected abstract void OnInitialisationComplete();

        protected virtual void Setup(IInitialiser initialiser, TProxy proxy, Action<BasePeerToPeerControllerWithProxy<TProxy>> onInitialised)
        {
            Setup(initialiser, proxy);
            // The caller's callback is attached to the wrapper only after the wrapper exists.
            initialisationWrapper.onInitialised += onInitialised;

            return;
        }

        public override void Reset()
        {
            base.Reset();
            // Needs the wrapper that Setup creates.
            initialisationWrapper.Reset();
        }

        public override void Dispose()
        {
            DisposableHelper.DisposeAndMakeDefault(ref initialisationWrapper);
            onInitialisationComplete = null;

            base.Dispose();
        }
        #endregion
        #region Static Methods
        public static TController Create<TController>(IInitialiser initialiser, TProxy proxy, Action<BasePeerToPeerControllerWithProxy<TProxy>> onInitialised)
            where TController : BasePeerToPeerControllerWithProxy<TProxy>
        {
            TController controller = ScriptableObject.CreateInstance<TController>();
            controller.Setup(initialiser, proxy, onInitialised);
            return controller;
        }

        /// <remarks>Uses reflection to create the controller from its class name.</remarks>
        public static BasePeerToPeerControllerWithProxy<TProxy> Create(string className, IInitialiser initialiser, TProxy proxy, Action<BasePeerToPeerControllerWithProxy<TProxy>> onInitialised)
        {
            // The type is resolved by name at run time. The cast throws InvalidCastException if
            // the named class is a ScriptableObject that does not derive from this base.
            var controller = (BasePeerToPeerControllerWithProxy<TProxy>)ScriptableObject.CreateInstance(className);
            controller.Setup(initialiser, proxy, onInitialised);
            return controller;
        }
        #endregion
    }
}
