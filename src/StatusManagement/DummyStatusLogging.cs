/*
 * Status logger that keeps key/value pairs and user details in memory only. StatusLoggingManager
 * installs it as its handler.
 */
using Lanvivia.Collections.Generic;

namespace Lanvivia.StatusManagement
{
	public class DummyStatusLogging : IStatusLogging
	{
		private string userIdentifier;
		private string username;
		private string userEmailAddress;
		private Lanvivia.Collections.Generic.Dictionary<string, string> valuesByKey = new Collections.Generic.Dictionary<string, string>();


		/// <summary>
		/// A null value removes the key. Otherwise the value's ToString result replaces any earlier
		/// value for that key.
		/// </summary>
		public void SetKeyValue(string key, object value)
		{
			if(value == null)
			{
				valuesByKey.Remove(key);
			}
			else
			{
				valuesByKey[key] = value.ToString();
			}
		}


		public void Log(string message)
		{
		}


		public void SetUserIdentifier(string userId)
		{
			userIdentifier = userId;
		}


		public void SetUsername(string username)
		{
			this.username = username;
		}


		public void SetUserEmailAddress(string emailAddress)
		{
			userEmailAddress = emailAddress;
		}


		// Just for debugging
		public void Dump()
		{
			IEnumerable<string> keys = valuesByKey.Keys;
			foreach(var key in keys)
			{
				string value = valuesByKey[key];
			}
		}
	}
}
