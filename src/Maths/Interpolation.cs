using System;

namespace Lanvivia.Maths
{
	/// <summary>
	/// Data that follows the points given to it over time, with an optional easing of the jump a
	/// new point makes.
	/// </summary>
	public interface IInterpolation<TTime, TData> where TTime : IInterpolationTime
	{
		/// <summary>
		/// Raised by each calculation with the time and the data it gave.
		/// </summary>
		event Action<TTime, TData> onUpdate;

		/// <summary>
		/// The data last reset to or calculated.
		/// </summary>
		TData currentData { get; }

		void Reset(TTime time, TData data);

		void AddDataPoint(TTime time, TData data);

		/// <summary>
		/// Starts easing from the current data to the path the points now give.
		/// </summary>
		void ResetErrorCorrection(TTime time);

		TData CalculateInterpolatedData(TTime time);
	}

	public class Interpolation<TTime, TData> : IInterpolation<TTime, TData> where TTime : IInterpolationTime
	{
		private readonly IInterpolator<TTime, TData> interpolator;
		private readonly IInterpolatorErrorCorrection<TTime, TData> errorCorrection;

		private Interpolation(IInterpolator<TTime, TData> interpolator, IInterpolatorErrorCorrection<TTime, TData> errorCorrection, TData initialData)
		{
			this.interpolator = interpolator;
			this.errorCorrection = errorCorrection;
			currentData = initialData;
		}

		public event Action<TTime, TData> onUpdate;

		public TData currentData { get; private set; }

		public void Reset(TTime time, TData data)
		{
			interpolator.Reset(time, data);
			currentData = data;
		}

		public void AddDataPoint(TTime time, TData data)
		{
			interpolator.AddDataPoint(time, data);
		}

		public void ResetErrorCorrection(TTime time)
		{
			if (errorCorrection != null)
			{
				errorCorrection.Reset(time, currentData, interpolator.Interpolate(time));
			}
		}

		public TData CalculateInterpolatedData(TTime time)
		{
			TData data = interpolator.Interpolate(time);
			if (errorCorrection != null && errorCorrection.isEnabled)
			{
				data = errorCorrection.Apply(time, data);
			}

			currentData = data;
			if (onUpdate != null)
			{
				onUpdate(time, data);
			}

			return data;
		}

		/// <summary>
		/// The interpolator is made by its (initial time, initial data) constructor.
		/// </summary>
		public static IInterpolation<TTime, TData> Create<TInterpolator>(TTime initialTime, TData initialData, IInterpolatorErrorCorrection<TTime, TData> errorCorrection = null)
			where TInterpolator : IInterpolator<TTime, TData>
		{
			var interpolator = (TInterpolator)Activator.CreateInstance(typeof(TInterpolator), initialTime, initialData);
			return new Interpolation<TTime, TData>(interpolator, errorCorrection, initialData);
		}
	}
}
