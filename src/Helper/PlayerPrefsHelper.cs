using UnityEngine;

namespace Lanvivia.Helper
{
	public static class PlayerPrefsHelper
	{
		/// <summary>
		/// Stored as 1 or 0; a missing key reads as false.
		/// </summary>
		public static bool GetBoolValue(string key)
		{
			return PlayerPrefs.GetInt(key, 0) != 0;
		}

		public static void SetBoolValue(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}
	}
}
