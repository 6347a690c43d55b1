/*
 * Base for peer-to-peer objects that act through a proxy. Create(initialiser, proxy) makes a
 * ScriptableObject instance and runs Setup with the proxy. The one-argument Setup is sealed and
 * throws InvalidOperationException, so an object cannot be set up without a proxy.
 */
using System;
using UnityEngine;
using Lanvivia.Hierarchy;
using Lanvivia.Pattern;
using Lanvivia.UnityWrapper;


namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BasePeerToPeerObjectWithProxy<TProxy> : BasePeerToPeerObject
        where TProxy : IProxy
    {
        protected BasePeerToPeerObjectWithProxy() : base()
        {
            // Do nothing
        }

        #region Properties
        protected TProxy proxy { get; set; }
        #endregion
        #region Virtual Methods
        private static TObject Create<TObject>(IInitialiser initialiser)
            where TObject : BaseNotificationObject
        {
            throw new InvalidOperationException("Call Create(initialiser, proxy) instead.");
        }

        protected sealed override void Setup(IInitialiser initialiser)
        {
            throw new InvalidOperationException("Incorrect version of Setup() called.");
        }

        protected virtual void Setup(IInitialiser initialiser, TProxy proxy)
        {
            // Calls BasePeerToPeerObject.Setup directly, which skips the throwing override, then
            // stores the proxy for subclasses.
            base.Setup(initialiser);
            this.proxy = proxy;

            return;
        }

        public static TObject Create<TObject>(IInitialiser initialiser, TProxy proxy)
            where TObject : BasePeerToPeerObjectWithProxy<TProxy>
        {
            TObject obj = ScriptableObject.CreateInstance<TObject>();
            // Setup runs before the object is returned, so callers always receive it with its
            // proxy set.
            obj.Setup(initialiser, proxy);

            return obj;
        }
        #endregion
    }
}
