/*
 * Extends the peer-to-peer state with a proxy supplied at construction, and adds a static factory
 * that builds a derived state from an initialiser and a proxy.
 */
using System;
using UnityEngine;
using Lanvivia.Networking.PeerToPeer.NetIDManager;
using Lanvivia.StateManagement;
using Lanvivia.Hierarchy;
using Lanvivia.Helper;
using Lanvivia.Pattern;

namespace Lanvivia.Networking.PeerToPeer {
    public abstract class BasePeerToPeerStateWithProxy<TProxy> : BasePeerToPeerState where TProxy : IProxy {

        protected BasePeerToPeerStateWithProxy(IInitialiser initialiser, TProxy proxy) : base(initialiser) {
            // This body runs after the base constructor, so proxy is still unset while
            // BasePeerToPeerState's constructor runs.
            Setup(initialiser, proxy);
        }

        protected TProxy proxy {
            get;
            set;
        }

        /// <summary>
        /// Being private, this hides rather than overrides the base Setup, so the base
        /// constructor's virtual call still reaches BasePeerToPeerState.Setup; only one-argument
        /// calls written inside this class land here.
        /// </summary>
        private void Setup(IInitialiser initialiser) {
            throw new InvalidOperationException("Call Setup(initialiser, proxy) instead.");
        }

        static TState Create<TState>(IInitialiser initialiser) where TState : BaseNotificationState {
            throw new InvalidOperationException("Call Create(initialiser, proxy) instead.");
        }

        protected virtual void Setup(IInitialiser initialiser, TProxy proxy) {
            // Runs BasePeerToPeerState.Setup a second time, repeating the manager lookup the base
            // constructor already did.
            base.Setup(initialiser);
            this.proxy = proxy;
        }

        public static TState Create<TState>(IInitialiser initialiser, TProxy proxy) where TState : BasePeerToPeerStateWithProxy<TProxy> {
            var arguments = new object[] {
                initialiser,
                proxy,
            };

            return TypeHelper.InvokeConstructor<TState>(arguments);
        }
    }
}
