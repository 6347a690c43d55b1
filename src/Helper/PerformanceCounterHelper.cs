/*
 * Each handle's stopwatch starts as the handle is created, so BeginTiming marks the start, and the
 * handle carries the name through to the log line.
 */
using System.Diagnostics;

namespace Lanvivia.Helper
{
	/// <summary>
	/// Times named work: EndTiming logs how long it took since BeginTiming.
	/// </summary>
	public static class PerformanceCounterHelper
	{
		private class Handle : IPerformanceCounterHandle
		{
			public readonly string name;
			public readonly Stopwatch stopwatch = Stopwatch.StartNew();

			public Handle(string name)
			{
				this.name = name;
			}
		}

		public static IPerformanceCounterHandle BeginTiming(string name)
		{
			return new Handle(name);
		}

		public static void EndTiming(IPerformanceCounterHandle handle)
		{
			// The cast requires a handle that BeginTiming returned; any other implementation fails
			// here.
			var timing = (Handle)handle;
			timing.stopwatch.Stop();
			UnityEngine.Debug.Log(timing.name + " took " + timing.stopwatch.Elapsed.TotalMilliseconds + " ms");
		}
	}
}
