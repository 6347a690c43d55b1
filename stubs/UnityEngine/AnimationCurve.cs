// A stand-in for the engine's animation curve, not the engine: keys with in and out tangents, and a
// cubic Hermite curve between neighbouring keys that holds the end keys' values outside them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity returns a one-key curve when both times are equal; this stub divides by zero there
    /// instead, giving infinite or NaN tangents.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] keysValue;

        public AnimationCurve(params Keyframe[] keys)
        {
            // Keeps the caller's array itself; Unity copies the keys.
            keysValue = keys;
        }

        /// <summary>
        /// A copy of the keys.
        /// </summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])keysValue.Clone(); }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
        }

        public float Evaluate(float time)
        {
            if (keysValue == null || keysValue.Length == 0)
            {
                return 0f;
            }
            Keyframe last = keysValue[keysValue.Length - 1];
            if (time <= keysValue[0].time || time >= last.time)
            {
                return time <= keysValue[0].time ? keysValue[0].value : last.value;
            }
            int next = 1;
            while (keysValue[next].time < time)
            {
                ++next;
            }
            Keyframe from = keysValue[next - 1];
            Keyframe to = keysValue[next];
            float span = to.time - from.time;
            float s = (time - from.time) / span;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * from.value + (s3 - 2f * s2 + s) * span * from.outTangent
                + (3f * s2 - 2f * s3) * to.value + (s3 - s2) * span * to.inTangent;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }
}
