/*
 * Keeps a short window of samples sorted by time and produces a value for a requested time from
 * the newest two samples; subclasses do the actual blend. Each new sample is placed by binary
 * search on its time, and then the oldest entries are dropped until at most three remain. When
 * only one sample exists, Interpolate uses the single-point fallback, which subclasses may
 * override to extrapolate. The constructor and Reset each leave exactly one sample, so only
 * RemoveFirst can empty the list.
 */
using Lanvivia.Collections.Generic;

using UnityEngine;

namespace Lanvivia.Maths
{
	public abstract class BaseInterpolator
	{
		protected static bool renderDebugLines = false;
		protected static readonly Lanvivia.Helper.DebugHelper.LineAttributes resultDebugLineAttributes = new Lanvivia.Helper.DebugHelper.LineAttributes(Color.magenta, 10);

		protected BaseInterpolator() {}
	}

	public abstract class BaseInterpolator<TTime, TData> : BaseInterpolator, IInterpolator<TTime, TData> where TTime : IInterpolationTime
	{
		/// <summary>
		/// Pairs are ordered by time alone, which the sorted insertion relies on; the data never
		/// takes part in the comparison.
		/// </summary>
		protected class TimeDataPair : System.IComparable
		{
			public readonly TTime time;
			public readonly TData data;

			public TimeDataPair(TTime time, TData data)
			{
				this.time = time;
				this.data = data;
			}

			public int CompareTo(object other)
			{
				var otherPair = (TimeDataPair)other;
				var otherTime = otherPair.time;
				return this.time.CompareTo(otherTime);
			}
		}

		readonly Lanvivia.Collections.Generic.List<TimeDataPair> dataToInterpolate;

		const int maxDataPoints = 3;

		/// <summary>
		/// Because of the Conditional attribute, calls to Log, including the strings built for
		/// their arguments, are left out unless ENABLE_DEBUG_LOG is defined where the call is
		/// compiled.
		/// </summary>
		[System.Diagnostics.Conditional("ENABLE_DEBUG_LOG")]
		protected abstract void Log(string message);

		protected BaseInterpolator(TTime initialTime, TData initialData)
		{
			TimeDataPair timeDataPair = new TimeDataPair(initialTime, initialData);

			dataToInterpolate = new Lanvivia.Collections.Generic.List<TimeDataPair>();
			dataToInterpolate.Add(timeDataPair);
		}

		protected abstract TData Interpolate(TimeDataPair from, TimeDataPair to, TTime currentTime);

		[System.Diagnostics.Conditional("ENABLE_DEBUG_LOG")]
		protected void LogIfDifferent(TData from, TData to, TTime time)
		{
			if(!from.Equals(to))
				Log("Position changed from " + from + " to " + to);
		}

		[System.Diagnostics.Conditional("ENABLE_DEBUG_LOG")]
		protected void LogIfDifferent(TData from, TData to, INormalisedTime time, TData result, float actualT)
		{
			if(!from.Equals(to))
				Log("T: " + time.normalisedValue + " | Actual T: " + actualT + " | From: " + from + " | To: " + to + " | Effect: " + result);
		}

		void InsertDataPoint(TimeDataPair newPair)
		{
			// A non-negative result means a pair with an equal time already exists, and the new
			// pair is inserted ahead of it. A negative result is the complement of the insertion
			// point. Example: with times 1, 3 and 5, a new time of 4 gives ~2, so the pair is
			// inserted at 2.
			int index = dataToInterpolate.BinarySearch(newPair);
			if(index >= 0)
			{
				dataToInterpolate.Insert(index, newPair);
			}
			else
			{
				int count = dataToInterpolate.Count;
				index = ~index;
				// A complement equal to the count means the pair is newer than every stored pair,
				// so it is appended.
				if(index >= count)
				{
					dataToInterpolate.Add(newPair);
				}
				else
				{
					dataToInterpolate.Insert(index, newPair);
				}
			}
		}

		public void Reset(TTime initialTime, TData initialData)
		{
			TimeDataPair timeDataPair = new TimeDataPair(initialTime, initialData);

			dataToInterpolate.Clear();
			dataToInterpolate.Add(timeDataPair);
		}

		public void AddDataPoint(TTime time, TData data)
		{
			var newPair = new TimeDataPair(time, data);

			int count = dataToInterpolate.Count;
			if(count > 0)
			{
				TimeDataPair latestPair = dataToInterpolate[count - 1];
				Log("Received data 't': " + newPair.time + " after " + latestPair.time + ", 'data': " + newPair.data + " after " + latestPair.data);
			}

			InsertDataPoint(newPair);

			// Trimming runs after insertion, so a sample older than the three kept ones is
			// inserted at index 0 and then removed at once. Example: times 1, 3, 5 plus 4 give 1,
			// 3, 4, 5, which trims to 3, 4, 5.
			while(dataToInterpolate.Count > maxDataPoints)
			{
				dataToInterpolate.RemoveAt(0);
			}
		}

		public void RemoveFirst()
		{
			dataToInterpolate.RemoveAt(0);
		}

		public TData Interpolate(TTime time)
		{
			// With three points only the last two are used, and the oldest is not read here. A
			// count of zero can only follow RemoveFirst, and it throws.
			int count = dataToInterpolate.Count;
			if(count == 1)
			{
				var singlePoint = dataToInterpolate[0];
				return ExtrapolateFromSinglePoint(singlePoint, time);
			}
			else if(count == 2)
			{
				var firstPair = dataToInterpolate[0];
				var lastPair = dataToInterpolate[1];
				return Interpolate(firstPair, lastPair, time);
			}
			else if(count > 2)
			{
				var firstPair = dataToInterpolate[count - 2];
				var lastPair = dataToInterpolate[count - 1];
				return Interpolate(firstPair, lastPair, time);
			}

			throw new System.ArgumentOutOfRangeException("Unexpected numer of data-points for interpolation.");
		}

		protected INormalisedTime CalculateNormalisedTime(TimeDataPair from, TimeDataPair to, TTime currentTime)
		{
			TTime startTime = from.time;
			TTime endTime = to.time;
			// The start sample's time builds the normalised value from the end time and the
			// current time. How times outside that span are handled depends on the TTime type.
			return startTime.CreateNormalisedTime(endTime, currentTime);
		}

		protected float CalculateNormalisedTimeValue(TimeDataPair from, TimeDataPair to, TTime currentTime)
		{
			INormalisedTime t = CalculateNormalisedTime(from, to, currentTime);
			return t.normalisedValue;
		}

		protected virtual TData ExtrapolateFromSinglePoint(TimeDataPair singlePoint, TTime currentTime)
		{
			return singlePoint.data;
		}
	}
}
