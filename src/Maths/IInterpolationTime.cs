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
		void Reset(TTime initialTime, TData initialData);

		void AddDataPoint(TTime time, TData data);

		TData Interpolate(TTime time);
	}

	/// <summary>
	/// Corrects interpolated data over a period after a prediction error.
	/// </summary>
	public interface IInterpolatorErrorCorrection<TTime, TData> where TTime : IInterpolationTime
	{
		bool isEnabled { get; }

		/// <summary>
		/// Starts easing from the data that was shown to the corrected data.
		/// </summary>
		void Reset(TTime startTime, TData interpolatedData, TData correctedData);

		TData Apply(TTime currentTime, TData currentData);
	}
}
