using System;
using UnityEngine;

namespace System
{
    /// <summary>
    ///     Useful extensions for working with TimeSpans.
    /// </summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        ///     Calculate current position <paramref name="duration" /> given its total <paramref name="maxDuration" /> in
        ///     parametric form. Parametric form means input the form "linear interpolation between 0f, maxDuration". Used
        ///     also for calculating velocity of a body under constant acceleration.
        /// </summary>
        /// <returns>A float representing parametric form.</returns>
        public static float CalculateParametric(this TimeSpan duration, TimeSpan maxDuration)
        {
            float parametric = (float) duration.TotalSeconds;
            var maxDurationInSeconds = (float) maxDuration.TotalSeconds;

            // Float division by zero gives infinity or NaN instead of throwing, so zero is
            // rejected explicitly.
            if (maxDurationInSeconds == 0f)
            {
                throw new DivideByZeroException("maxDurationInSeconds is zero");
            }

            // Not clamped, e.g. 1.5s of 3s gives 0.5, while 6s of 3s gives 2.
            return parametric / maxDurationInSeconds;
        }
    }
}
