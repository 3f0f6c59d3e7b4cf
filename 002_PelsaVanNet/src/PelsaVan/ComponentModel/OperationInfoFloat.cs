/*
 * Supplies the float-specific members of the operation-info framework: constants, validity,
 * parsing, formatting, bit-pattern conversion and math functions. The members above SetFunc answer
 * these queries directly. The three SetFunc overrides fill only the logarithm, power,
 * absolute-value, exponential, root, reciprocal and trigonometric slots, using methods of the
 * nested Function class. Slots they do not assign keep the delegates passed in by the caller.
 * Function evaluates almost every operation in double through System.Math and casts the result
 * back to float.
 */
namespace PelsaVan.ComponentModel
{
    using System;
    using System.Numerics;
    using PelsaVan.Text;
    public class OperationInfoFloat : OperationInfoComparable<float>
    {
        #region Constant Data
        /// <summary>
        /// Widens the int implicitly, so magnitudes above 2^24 round to the nearest float; for
        /// example, 16777217 becomes 16777216.
        /// </summary>
        public override float ConstInt(int value) => value;
        public override float ConstReal(double value) => (float)value;
        /// <summary>
        /// NaN is the invalid marker, and IsValid below tests only for NaN, so positive and
        /// negative infinity still count as valid values.
        /// </summary>
        public override float ConstInvalid() => Single.NaN;
        public override bool IsSameValue(float value, int compareValue) => OperationInfoDouble.Info.MayEquals(value, compareValue);
        public override bool IsValid(float value) => !Single.IsNaN(value);
        #endregion
        #region Parse and ToString
        public override bool IsParseDefined => true;
        public override bool TryParse(string s, NumberFormat format, out float result) => TryParseCore(s, format, out result);
        internal override sealed bool TryParseBase(string s, System.Globalization.NumberStyles style, IFormatProvider provider, out float result) => Single.TryParse(s, style, provider, out result);
        /// <summary>
        /// Reinterprets the low 32 bits of the integer as the IEEE 754 bit pattern of a float, as
        /// the inverse of ToExInt. The mask keeps the uint cast in range, so 0x13F800000 and
        /// 0x3F800000 both give 1.0f.
        /// </summary>
        internal override sealed float FromExInt(BigInteger integer) => BitConverter.ToSingle(BitConverter.GetBytes((uint)(integer & UInt32.MaxValue)), 0);
        internal override sealed string ToStringBase(float value, String format, System.Globalization.NumberFormatInfo formatInfo) => value.ToString(format, formatInfo);
        /// <summary>
        /// Returns the raw bit pattern as a nonnegative integer; for example, -1.0f gives
        /// 0xBF800000. BitConverter uses the same byte order in both directions, so this
        /// round-trips with FromExInt.
        /// </summary>
        internal override sealed BigInteger ToExInt(float value) => BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
        internal override sealed double ToDouble(float value) => value;
        internal override sealed bool IsInfinity(float value) => Single.IsInfinity(value);
        internal override sealed String TryRoundTrip(float value, NumberFormat format) => OperationInfoDouble.TryRoundTrip(format.Style.RoundTrip(), value, format.Length);
        public override string ToString(float value, NumberFormat format) => ToStringCore(value, format);
        internal override sealed bool IsInteger => false;
        public override NumberFormat OutputFormat => NumberFormats.DefaultFloat;
        #endregion
        #region Method
        protected override void SetFunc(ref Func<float, float, float> add, ref Func<float, float, float> subtract,
        ref Func<float, float, float> multiply, ref Func<float, float, float> divide, ref Func<float, float, float> modulo, ref Func<float, float, float> power, ref Func<float, float, float> log,
        ref Func<float, float, float> and, ref Func<float, float, float> or, ref Func<float, float, float> exclusiveOr, ref Func<float, float, Boolean> andAlso, ref Func<float, float, Boolean> orElse,
        ref Func<float, int, float> leftShift, ref Func<float, int, float> rightShift, ref Func<float, int, float> pow)
        {
            // Only the log, power and integer-power slots of the binary group are set here; add,
            // multiply, bitwise, logical and shift slots keep their incoming values.
            log = Function.Log;
            power = Function.Power;
            pow = Function.Pow;
        }
        protected override void SetFunc(ref Func<float, float> negate, ref Func<float, float> not, ref Func<float, float> onesComplement, ref Func<float, float> reciprocal, ref Func<float, float> abs, ref Func<float, float> sqrt, ref Func<float, float> exp, ref Func<float, float> ln)
        {
            // Math.Abs has a float overload, so absolute value needs no cast, unlike the other
            // functions.
            abs = Math.Abs;
            ln = Function.Log;
            exp = Function.Exp;
            sqrt = Function.Sqrt;
            reciprocal = Function.Reciprocal;
        }
        protected override void SetFunc(ref Func<float, float> sin, ref Func<float, float> cos, ref Func<float, float> tan, ref Func<float, float> asin, ref Func<float, float> acos, ref Func<float, float> atan, ref Func<float, float> sinh, ref Func<float, float> cosh, ref Func<float, float> tanh)
        {
            sin = Function.Sin;
            cos = Function.Cos;
            tan = Function.Tan;
            asin = Function.Asin;
            acos = Function.Acos;
            atan = Function.Atan;
            sinh = Function.Sinh;
            cosh = Function.Cosh;
            tanh = Function.Tanh;
        }
        public static class Function
        {
            /// <summary>整数乗(value の power 乗)を、2 乗の繰り返しで求めます。</summary>
            public static double Pow(double value, int power)
            {
                // Uses square-and-multiply over the bits of the exponent. For value 3 and power 5
                // (binary 101), result becomes 3 and value 9, then value 81, then result 243.
                // Power 0 skips the loop and returns 1 for any value.
                double result = 1;
                long n = power;
                // The exponent is held in a long, so negating int.MinValue does not overflow. A
                // negative power inverts the base first, so 2 to the power -2 multiplies 0.5 by
                // itself.
                if (n < 0) { value = 1 / value; n = -n; }
                for (; n > 0; n >>= 1)
                {
                    if ((n & 1) != 0) result *= value;
                    value *= value;
                }
                return result;
            }
            /// <summary>逆数(1 / value)を返します。</summary>
            public static double Reciprocal(double value) => 1 / value;
            /// <summary>
            /// The float overload reuses the double loop and casts once at the end, so intermediate
            /// products keep double precision.
            /// </summary>
            public static float Pow(float value, int power) => (float)Pow((double)value, power);
            public static float Reciprocal(float value) => 1 / value;
            public static float Power(float value, float power) => (float)Math.Pow(value, power);
            public static float Log(float value) => (float)Math.Log(value);
            public static float Log(float value, float newBase) => (float)Math.Log(value, newBase);
            public static float Exp(float value) => (float)Math.Exp(value);
            public static float Sqrt(float value) => (float)Math.Sqrt(value);
            public static float Sin(float value) => (float)Math.Sin(value);
            public static float Cos(float value) => (float)Math.Cos(value);
            public static float Tan(float value) => (float)Math.Tan(value);
            public static float Asin(float value) => (float)Math.Asin(value);
            public static float Acos(float value) => (float)Math.Acos(value);
            public static float Atan(float value) => (float)Math.Atan(value);
            public static float Sinh(float value) => (float)Math.Sinh(value);
            public static float Cosh(float value) => (float)Math.Cosh(value);
            public static float Tanh(float value) => (float)Math.Tanh(value);
        }
        #endregion
    }
}
