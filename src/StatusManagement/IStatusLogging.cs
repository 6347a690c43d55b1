namespace Lanvivia.StatusManagement
{
	/// <summary>
	/// Records the application's status for diagnosis: key values, the user, and log messages.
	/// </summary>
	public interface IStatusLogging
	{
		void SetKeyValue(string key, object value);

		void Log(string message);

		void SetUserIdentifier(string userId);

		void SetUsername(string username);

		void SetUserEmailAddress(string emailAddress);
	}
}
