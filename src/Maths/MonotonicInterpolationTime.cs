using System;
using Lanvivia.Timing;

namespace Lanvivia.Maths
{
	/// <summary>
	/// A monotonic time as a point on an interpolation's time line.
	/// </summary>
	public struct MonotonicInterpolationTime : IInterpolationTime
	{
		private struct NormalisedTime : INormalisedTime
		{
			public NormalisedTime(float normalisedValue)
			{
				this.normalisedValue = normalisedValue;
			}

			public float normalisedValue { get; private set; }
		}

		public readonly MonotonicTime time;

		public MonotonicInterpolationTime(MonotonicTime time)
		{
			this.time = time;
		}

		public MonotonicInterpolationTime Add(TimeSpan duration)
		{
			return new MonotonicInterpolationTime(time.Add(duration));
		}

		/// <summary>
		/// Seconds from sinceTime to this time, negative when sinceTime is later.
		/// </summary>
		public float SecondsSince(MonotonicInterpolationTime sinceTime)
		{
			return (float)time.TimeSince(sinceTime.time).TotalSeconds;
		}

		/// <summary>
		/// Not clamped: a current time past the end gives more than 1. An empty interval counts as
		/// already over.
		/// </summary>
		public INormalisedTime CreateNormalisedTime(IInterpolationTime endTime, IInterpolationTime currentTime)
		{
			float duration = ((MonotonicInterpolationTime)endTime).SecondsSince(this);
			float elapsed = ((MonotonicInterpolationTime)currentTime).SecondsSince(this);
			return new NormalisedTime(duration > 0f ? elapsed / duration : 1f);
		}

		public int CompareTo(object other)
		{
			return time.CompareTo(((MonotonicInterpolationTime)other).time);
		}

		public override string ToString()
		{
			return time.ToString();
		}
	}
}
