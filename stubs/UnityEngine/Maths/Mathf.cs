// A stand-in for the engine's Mathf, not the engine: the float helpers the project calls, with the
// engine's documented formulas.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Epsilon = float.Epsilon;

        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Sqrt(float f)
        {
            return MathF.Sqrt(f);
        }

        public static float Tan(float f)
        {
            return MathF.Tan(f);
        }

        public static float Atan(float f)
        {
            return MathF.Atan(f);
        }

        public static float Atan2(float y, float x)
        {
            return MathF.Atan2(y, x);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float InverseLerp(float a, float b, float value)
        {
            return a != b ? Clamp01((value - a) / (b - a)) : 0f;
        }

        public static float Log(float f, float p)
        {
            return MathF.Log(f, p);
        }

        public static float Pow(float f, float p)
        {
            return MathF.Pow(f, p);
        }

        // Zero counts as positive.
        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        public static float Clamp01(float value)
        {
            if (value < 0f)
            {
                return 0f;
            }
            if (value > 1f)
            {
                return 1f;
            }
            return value;
        }

        // t is clamped to [0, 1].
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        // Loops t into [0, length).
        public static float Repeat(float t, float length)
        {
            float result = t - MathF.Floor(t / length) * length;
            if (result < 0f)
            {
                return 0f;
            }
            if (result > length)
            {
                return length;
            }
            return result;
        }

        // The shortest signed difference from current to target, in degrees, in [-180, 180].
        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f)
            {
                delta -= 360f;
            }
            return delta;
        }
    }
}
