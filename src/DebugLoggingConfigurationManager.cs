using UnityEngine;

namespace Lanvivia
{
	/// <summary>
	/// Manager holding the debug logging configuration.
	/// </summary>
	public class DebugLoggingConfigurationManager : Manager
	{
		DebugLoggingConfiguration				configuration;
	
		protected override void					OnInitialise()
		{
			// Keeps the base Manager initialisation running for this override.
			base.OnInitialise();
		}
	}
}
