namespace Lanvivia.Helper
{
	/// <summary>
	/// A timing begun by PerformanceCounterHelper, to hand back when it ends.
	/// </summary>
	public interface IPerformanceCounterHandle
	{
	}
}
