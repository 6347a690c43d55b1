/*
 * Manager that forwards every status-logging call to a handler, which is set to a
 * DummyStatusLogging on the first activation.
 */
using NeonPlay.Managers;

namespace Lanvivia.StatusManagement
{
	public class StatusLoggingManager : Manager, IStatusLogging
	{
		private IStatusLogging handler;

		/// <summary>
		/// The handler is created only on the first activation, so calls made before activation
		/// find no handler, and later activations keep the same one.
		/// </summary>
		protected override void OnActivate(bool firstActivation)
		{
			base.OnActivate(firstActivation);

			if(firstActivation)
			{
				handler = new DummyStatusLogging();
			}
		}


		public void SetKeyValue(string key, object value)
		{
			handler.SetKeyValue(key, value);
		}


		public void Log(string message)
		{
			handler.Log(message);
		}


		public void SetUserIdentifier(string userId)
		{
			handler.SetUserIdentifier(userId);
		}


		public void SetUsername(string username)
		{
			handler.SetUsername(username);
		}


		public void SetUserEmailAddress(string emailAddress)
		{
			handler.SetUserEmailAddress(emailAddress);
		}
	}
}
