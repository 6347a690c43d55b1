using System;
using UnityEngine;

namespace Lanvivia.Maths
{
	/// <summary>
	/// Moves in a straight line between the two latest points, holding the latest after it.
	/// </summary>
	public class Vector3LinearInterpolator<TTime> : BaseInterpolator<TTime, Vector3> where TTime : IInterpolationTime
	{
		public Vector3LinearInterpolator(TTime initialTime, Vector3 initialData) : base(initialTime, initialData)
		{
		}

		protected override void Log(string message)
		{
			Debug.Log(message);
		}

		protected override Vector3 Interpolate(TimeDataPair from, TimeDataPair to, TTime currentTime)
		{
			return Vector3.Lerp(from.data, to.data, CalculateNormalisedTimeValue(from, to, currentTime));
		}
	}

	/// <summary>
	/// Turns between the two latest rotations the shorter way, holding the latest after it.
	/// </summary>
	public class QuaternionLinearInterpolator<TTime> : BaseInterpolator<TTime, Quaternion> where TTime : IInterpolationTime
	{
		public QuaternionLinearInterpolator(TTime initialTime, Quaternion initialData) : base(initialTime, initialData)
		{
		}

		protected override void Log(string message)
		{
			Debug.Log(message);
		}

		protected override Quaternion Interpolate(TimeDataPair from, TimeDataPair to, TTime currentTime)
		{
			return Quaternion.Lerp(from.data, to.data, CalculateNormalisedTimeValue(from, to, currentTime));
		}
	}

	/// <summary>
	/// Positions with their velocities (item1, item2): between the two latest points both move in
	/// a straight line; past the latest the position carries on at the latest velocity.
	/// </summary>
	public class Vector3VelocityLinearMonotonicTimeInterpolator : BaseInterpolator<MonotonicInterpolationTime, Tuple<Vector3, Vector3>>
	{
		public Vector3VelocityLinearMonotonicTimeInterpolator(MonotonicInterpolationTime initialTime, Tuple<Vector3, Vector3> initialData) : base(initialTime, initialData)
		{
		}

		protected override void Log(string message)
		{
			Debug.Log(message);
		}

		protected override Tuple<Vector3, Vector3> Interpolate(TimeDataPair from, TimeDataPair to, MonotonicInterpolationTime currentTime)
		{
			float t = CalculateNormalisedTimeValue(from, to, currentTime);
			if (t > 1f)
			{
				return ExtrapolateFromSinglePoint(to, currentTime);
			}

			return new Tuple<Vector3, Vector3>(Vector3.Lerp(from.data.item1, to.data.item1, t), Vector3.Lerp(from.data.item2, to.data.item2, t));
		}

		protected override Tuple<Vector3, Vector3> ExtrapolateFromSinglePoint(TimeDataPair singlePoint, MonotonicInterpolationTime currentTime)
		{
			float seconds = Math.Max(0f, currentTime.SecondsSince(singlePoint.time));
			return new Tuple<Vector3, Vector3>(singlePoint.data.item1 + singlePoint.data.item2 * seconds, singlePoint.data.item2);
		}
	}

	/// <summary>
	/// Eases out a position's error over a fixed duration: the offset between the position shown
	/// and the corrected one shrinks linearly to nothing. Velocities are not corrected.
	/// </summary>
	public class Vector3VelocityInterpolatorErrorCorrection : BaseInterpolatorErrorCorrection<MonotonicInterpolationTime, Tuple<Vector3, Vector3>>
	{
		private readonly TimeSpan duration;
		private Vector3 initialError;

		public Vector3VelocityInterpolatorErrorCorrection(TimeSpan duration)
		{
			this.duration = duration;
		}

		public override void Reset(MonotonicInterpolationTime startTime, Tuple<Vector3, Vector3> interpolatedData, Tuple<Vector3, Vector3> correctedData)
		{
			base.Reset(startTime, interpolatedData, correctedData);
			initialError = interpolatedData.item1 - correctedData.item1;
		}

		protected override bool Apply(MonotonicInterpolationTime currentTime, Tuple<Vector3, Vector3> currentData, out Tuple<Vector3, Vector3> correctedData)
		{
			float t = CalculateNormalisedTime(currentTime).normalisedValue;
			if (t >= 1f)
			{
				correctedData = currentData;
				return true;
			}

			correctedData = new Tuple<Vector3, Vector3>(currentData.item1 + initialError * (1f - Mathf.Clamp01(t)), currentData.item2);
			return false;
		}

		protected override MonotonicInterpolationTime CalculateEndTime(MonotonicInterpolationTime startTime)
		{
			return startTime.Add(duration);
		}
	}
}
