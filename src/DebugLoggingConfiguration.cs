using UnityEngine;

namespace Lanvivia
{
	/// <summary>
	/// This class allows different logging levels to be set per system.
	/// </summary>
	public class DebugLoggingConfiguration : ScriptableObject
	{
		/// <summary>
		/// The list of category names with logging enabled.
		/// </summary>
		public string[]	logEnabledCategoryList;
		/// <summary>
		/// The list of category names with warnings disabled.
		/// </summary>
		public string[]	warningDisabledCategoryList;
		/// <summary>
		/// The list of category names with errors disabled.
		/// </summary>
		public string[]	errorDisabledCategoryList;
		
		/// <summary>
		/// Activate this configuration.
		/// </summary>
		public void		Activate()
		{
			foreach (string category in logEnabledCategoryList)
			{
			}
			foreach (string category in warningDisabledCategoryList)
			{
			}
			foreach (string category in errorDisabledCategoryList)
			{
			}
		}
	}
}
