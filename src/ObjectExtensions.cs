/*
 * Type tests on a boxed value that sort it into integer, real or any numeric kind.
 */
namespace Lanvivia
{
    public static class ObjectExtensions
    {
        public static bool IsNumber(this object value)
        {
            return value.IsIntegerNumber() || value.IsRealNumber();
        }

        public static bool IsIntegerNumber(this object value)
        {
            // Exact boxed-type checks: null, char, bool or a boxed enum all return false, while a
            // boxed nullable int counts as int.
            return value is sbyte
                    || value is byte
                    || value is short
                    || value is ushort
                    || value is int
                    || value is uint
                    || value is long
                    || value is ulong;
        }

        public static bool IsRealNumber(this object value)
        {
            return value is float
                    || value is double
                    || value is decimal;
        }
    }
}
