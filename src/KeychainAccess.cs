using System;

namespace Lanvivia
{
	public class KeychainAccess
	{
		/// <summary>
		/// Each of these throws InvalidOperationException, so every public method below always
		/// throws and callers must catch it.
		/// </summary>
		static string _GetKeychainPassword(string service, string account)
		{
			throw new InvalidOperationException("Cannot access keychain information on this platform (attempted to GET keychain password)");
	}

		static void _SetKeychainPassword(string password, string service, string account)
		{
			throw new InvalidOperationException("Cannot access keychain information on this platform (attempted to SET keychain password)");
		}

		static void _DeleteKeychainPassword(string service, string account)
		{			
			throw new InvalidOperationException("Cannot access keychain information on this platform (attempted to DELETE keychain password)");		
		}

		/// <summary>
		/// Gets the keychain password, if the keychain is not on this device, or we don't support
		/// the function with this platform, it'll throw an InvalidOperationException.
		/// </summary>
		/// <param name="service"></param>
		/// <param name="account"></param>
		/// <returns>The keychain password</returns>
		public static string GetKeychainPassword(string service, string account)
		{
			// The public methods only forward, keeping one entry point per operation.
			return _GetKeychainPassword(service, account);
		}

		/// <summary>
		/// Sets the keychain password, if the keychain is not on this device,
		/// or we don't support the function with this platform, it'll throw an InvalidOperationException.
		/// </summary>
		/// <param name="password"></param>
		/// <param name="service"></param>
		/// <param name="account"></param>
		public static void SetKeychainPassword(string password, string service, string account)
		{
			_SetKeychainPassword(password, service, account);
		}

		/// <summary>
		/// Deletes the keychain password, if the keychain is not on this device,
		/// or we don't support the function with this platform, it'll throw an InvalidOperationException.
		/// </summary>
		/// <param name="service"></param>
		/// <param name="account"></param>
		public static void DeleteKeychainPassword(string service, string account)
		{			
			_DeleteKeychainPassword(service, account);
		}
	}
}
