// A stand-in for the engine's Quaternion, not the engine: the members the project and the stand-in's
// transforms call. Rotations are left-handed and in degrees; Euler angles apply z, then x, then y.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        // Rotations whose dot product is within this of 1 are equal under ==.
        private const float Epsilon = 0.000001f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        // Rotates z degrees about the z axis, then x degrees about the x axis, then y degrees
        // about the y axis.
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion aboutX = AboutAxis(x, new Vector3(1f, 0f, 0f));
            Quaternion aboutY = AboutAxis(y, new Vector3(0f, 1f, 0f));
            Quaternion aboutZ = AboutAxis(z, new Vector3(0f, 0f, 1f));
            return aboutY * aboutX * aboutZ;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        // The angles Euler would take to build this rotation, each in [0, 360).
        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix entries; for Ry * Rx * Rz, m12 = -sin(x).
                float m00 = 1f - 2f * (y * y + z * z);
                float m02 = 2f * (x * z + w * y);
                float m10 = 2f * (x * y + w * z);
                float m11 = 1f - 2f * (x * x + z * z);
                float m12 = 2f * (y * z - w * x);
                float m20 = 2f * (x * z - w * y);
                float m22 = 1f - 2f * (x * x + y * y);

                // atan2 keeps x accurate near +-90, where asin would not be.
                float cosX = MathF.Sqrt(m02 * m02 + m22 * m22);
                float angleX = MathF.Atan2(-m12, cosX);
                float angleY;
                float angleZ;
                if (cosX > 0.000001f)
                {
                    angleY = MathF.Atan2(m02, m22);
                    angleZ = MathF.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock: y and z turn about the same axis, so z is taken as 0.
                    angleY = MathF.Atan2(-m20, m00);
                    angleZ = 0f;
                }
                return new Vector3(
                    Mathf.Repeat(angleX * Mathf.Rad2Deg, 360f),
                    Mathf.Repeat(angleY * Mathf.Rad2Deg, 360f),
                    Mathf.Repeat(angleZ * Mathf.Rad2Deg, 360f));
            }
        }

        // The conjugate, which is the inverse of a unit rotation.
        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        // Blends component by component the shorter way round, t clamped to 0..1, and normalises.
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float sign = Dot(a, b) < 0f ? -1f : 1f;
            var result = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
            float length = MathF.Sqrt(Dot(result, result));
            return new Quaternion(result.x / length, result.y / length, result.z / length, result.w / length);
        }

        // Applies rhs first, then lhs.
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y - lhs.x * rhs.z + lhs.y * rhs.w + lhs.z * rhs.x,
                lhs.w * rhs.z + lhs.x * rhs.y - lhs.y * rhs.x + lhs.z * rhs.w,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        // Rotates the point: q * p * conjugate(q), expanded with cross products.
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 axis = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 twice = Vector3.Cross(axis, point) * 2f;
            return point + twice * rotation.w + Vector3.Cross(axis, twice);
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 1f - Epsilon;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        private static Quaternion AboutAxis(float degrees, Vector3 unitAxis)
        {
            float half = degrees * Mathf.Deg2Rad * 0.5f;
            float sine = MathF.Sin(half);
            return new Quaternion(unitAxis.x * sine, unitAxis.y * sine, unitAxis.z * sine, MathF.Cos(half));
        }

        // Equals is exact, as in the engine; only == is approximate.
        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z, w);
        }
    }
}
