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
			public readonly string Name;
			public readonly Stopwatch Stopwatch = Stopwatch.StartNew();

			public Handle(string name)
			{
				Name = name;
			}
		}

		public static IPerformanceCounterHandle BeginTiming(string name)
		{
			return new Handle(name);
		}

		public static void EndTiming(IPerformanceCounterHandle handle)
		{
			var timing = (Handle)handle;
			timing.Stopwatch.Stop();
			UnityEngine.Debug.Log(timing.Name + " took " + timing.Stopwatch.Elapsed.TotalMilliseconds + " ms");
		}
	}
}
