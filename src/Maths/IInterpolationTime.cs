using System;

namespace Lanvivia.Maths
{
	/// <summary>
	/// A point on an interpolation's time line.
	/// </summary>
	public interface IInterpolationTime : IComparable
	{
		/// <summary>
		/// Where the current time falls between this start time and the end time.
		/// </summary>
		INormalisedTime CreateNormalisedTime(IInterpolationTime endTime, IInterpolationTime currentTime);
	}

	/// <summary>
	/// A time as a fraction of an interval: 0 at its start and 1 at its end.
	/// </summary>
	public interface INormalisedTime
	{
		float normalisedValue { get; }
	}

	/// <summary>
	/// Interpolates data between the time points added to it.
	/// </summary>
	public interface IInterpolator<TTime, TData> where TTime : IInterpolationTime
	{
	}

	/// <summary>
	/// Corrects interpolated data over a period after a prediction error.
	/// </summary>
	public interface IInterpolatorErrorCorrection<TTime, TData> where TTime : IInterpolationTime
	{
	}
}
