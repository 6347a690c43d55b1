/*
 * Extends the notification state with a proxy of type TProxy, which is stored during construction
 * after the base setup has run. Inside this class, throwing versions hide the one-argument Setup
 * and Create, so code here must supply the proxy.
 */
using System;
using Lanvivia.Hierarchy;
using Lanvivia.Pattern;
using Lanvivia.Helper;

namespace Lanvivia.StateManagement
{
	public abstract class BaseNotificationStateWithProxy<TProxy> : BaseNotificationState where TProxy : IProxy
	{
		protected TProxy proxy { get; set; }

		protected BaseNotificationStateWithProxy(IInitialiser initialiser, TProxy proxy) : base(initialiser)
		{
			// The base constructor has already run the virtual one-argument Setup, so this call
			// looks the manager up a second time before it stores the proxy.
			Setup(initialiser, proxy);
		}

		/// <summary>
		/// This method is private and does not override anything, so the base constructor's virtual
		/// call still reaches BaseNotificationState.Setup.
		/// </summary>
		private new void Setup(IInitialiser initialiser)
		{
			throw new InvalidOperationException("Call Setup(initialiser, proxy) instead.");
		}

		protected virtual void Setup(IInitialiser initialiser, TProxy proxy)
		{
			base.Setup(initialiser);
			this.proxy = proxy;
		}

		private new static TState Create<TState>(IInitialiser initialiser) where TState : BaseNotificationState
		{
			throw new InvalidOperationException("Call Create(initialiser, proxy) instead.");
		}
		
		public static TState Create<TState>(IInitialiser initialiser, TProxy proxy) where TState : BaseNotificationStateWithProxy<TProxy>
		{
			object[] arguments = { initialiser, proxy };
			return TypeHelper.InvokeConstructor<TState>(arguments);
		}
	}
}
