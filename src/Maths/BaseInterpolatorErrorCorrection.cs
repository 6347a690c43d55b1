/*
 * Base for corrections that run over a span of time. Reset records the start time, asks the
 * subclass for the end time and enables the correction. Each public Apply call lets the subclass
 * produce corrected data and report whether it has finished; once it has, the correction is
 * disabled. Progress through the span is normalised from the start, end and current times.
 */
using UnityEngine;


using Enumerable = Lanvivia.Linq.Enumerable;

namespace Lanvivia.Maths
{
	public abstract class BaseInterpolatorErrorCorrection
	{
		protected static bool renderDebugLines = false;
		protected static readonly Lanvivia.Helper.DebugHelper.LineAttributes initialErrorDebugLineAttributes = new Lanvivia.Helper.DebugHelper.LineAttributes(Color.red, 10);
		protected static readonly Lanvivia.Helper.DebugHelper.LineAttributes currentErrorDebugLineAttributes = new Lanvivia.Helper.DebugHelper.LineAttributes(Color.blue, 10);

		protected BaseInterpolatorErrorCorrection() {}
	}

	public abstract class BaseInterpolatorErrorCorrection<TTime, TData> : BaseInterpolatorErrorCorrection, IInterpolatorErrorCorrection<TTime, TData> where TTime : IInterpolationTime
	{
		TTime startTime;
		TTime endTime;

		public bool isEnabled
		{
			get;
			private set;
		}

		protected BaseInterpolatorErrorCorrection() {}

		/// <summary>
		/// The base ignores the interpolated and corrected data; subclasses that override Reset
		/// receive them.
		/// </summary>
		public virtual void Reset(TTime startTime, TData interpolatedData, TData correctedData)
		{
			this.startTime = startTime;
			this.endTime = CalculateEndTime(startTime);
			isEnabled = true;
		}
		
		/// <summary>
		/// Apply does not check isEnabled, so the caller decides whether to keep calling it after
		/// the correction has finished.
		/// </summary>
		public TData Apply(TTime currentTime, TData currentData)
		{
			TData correctedData;
			var isFinished = Apply(currentTime, currentData, out correctedData);

			if(isFinished)
				isEnabled = false;

			return correctedData;
		}

		protected INormalisedTime CalculateNormalisedTime(TTime currentTime)
		{
			return startTime.CreateNormalisedTime(endTime, currentTime);
		}

		protected abstract bool Apply(TTime currentTime, TData currentData, out TData correctedData);

		protected abstract TTime CalculateEndTime(TTime startTime);
	}
}
