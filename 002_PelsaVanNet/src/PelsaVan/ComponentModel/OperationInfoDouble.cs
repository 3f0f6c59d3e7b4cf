/*
 * Describes how double values are built, checked, parsed, printed, compared and computed for the
 * generic operation framework. Info reads the shared OperationInfo<double> entry and registers
 * this class first when that entry is missing or of another type. NaN is the invalid value.
 * Comparison with an integer uses the tolerance test MayEquals, whose width comes from Error and
 * Epsilon. The SetFunc overrides fill some delegate slots with Math methods and leave the rest as
 * passed in.
 */
namespace PelsaVan.ComponentModel
{
    using System;
    using System.Numerics;
    using System.Text.RegularExpressions;
    using PelsaVan.Text;
    public class OperationInfoDouble : OperationInfoComparable<double>
    {
        #region Very Infomation
        public static OperationInfoDouble Info
        {
            get
            {
                // The as-cast gives null when nothing is registered and also when the registered
                // entry is another type, so both cases fall through to registration and a second
                // read.
                var info = OperationInfo<double>.Info as OperationInfoDouble;
                if (null != info) { return info; }
                OperationInfo<double>.InformationItemSet<OperationInfoDouble>();
                return OperationInfo<double>.Info as OperationInfoDouble;
            }
        }
        #endregion
        #region Constant Data
        public override double ConstInt(int value) => value;
        public override double ConstReal(double value) => value;
        public override double ConstInvalid() => Double.NaN;
        /// <summary>
        /// The comparison is tolerant rather than exact. For 3.00000000001 against 3 the difference
        /// is 1e-11, and its square, 1e-22, is within the default error of 1e-10, so the value
        /// counts as 3.
        /// </summary>
        public override bool IsSameValue(double value, int compareValue) => MayEquals(value, compareValue);
        public override bool IsValid(double value) => !Double.IsNaN(value);
        #endregion
        #region Parse and ToString
        public override bool IsParseDefined => true;
        public override bool TryParse(string s, NumberFormat format, out double result) => TryParseCore(s, format, out result);
        internal override sealed bool TryParseBase(string s, System.Globalization.NumberStyles style, IFormatProvider provider, out double result) => Double.TryParse(s, style, provider, out result);
        /// <summary>
        /// Reads the low 64 bits of the integer as an IEEE-754 bit pattern. The explicit
        /// BigInteger-to-ulong cast throws OverflowException for negative values and for values of
        /// 2^64 and above.
        /// </summary>
        internal override sealed double FromExInt(BigInteger integer) => BitConverter.Int64BitsToDouble((long)(ulong)integer);
        /// <summary>
        /// Returns null when round-tripping is off. Otherwise it returns the full ToString text
        /// when length is negative or the text is shorter than length. Failing that, it cuts the
        /// text to length characters only if the text has no exponent and has a '.' at index
        /// length-2 or lower, so at least one fraction digit stays. With length 4, 3.14159 gives
        /// "3.14", and 12345.6 gives null because its point is at index 5. The cut truncates and
        /// does not round.
        /// </summary>
        public static String TryRoundTrip<T>(bool tryRound, T value, int length) where T : struct
        {
            if (!tryRound) { return null; }
            String text = value.ToString();
            if ((length < 0) || (text.Length < length)) { return text; }
            return (-1 == text.IndexOfAny(new[] { 'E', 'e' })) && (-1 != text.IndexOf('.')) && ((length - 2) >= text.IndexOf('.')) ? text.Substring(0, length) : null;
        }
        internal override sealed string ToStringBase(double value, String format, System.Globalization.NumberFormatInfo formatInfo) => value.ToString(format, formatInfo);
        /// <summary>
        /// Returns the bit pattern as an unsigned value, so negative doubles land above 2^63 and
        /// FromExInt restores them bit for bit.
        /// </summary>
        internal override sealed BigInteger ToExInt(double value) { long l = BitConverter.DoubleToInt64Bits(value); return (ulong)l; }
        internal override sealed double ToDouble(double value) => value;
        internal override sealed bool IsInfinity(double value) => Double.IsInfinity(value);
        internal override sealed String TryRoundTrip(double value, NumberFormat format) => TryRoundTrip(format.Style.RoundTrip(), value, format.Length);
        public override string ToString(double value, NumberFormat format) => ToStringCore(value, format);
        internal override sealed bool IsInteger => false;
        /// <summary>
        /// This default uses exponent style with 2 digits, centred, NaN text "Na" and RoundTrip, so
        /// TryRoundTrip is attempted.
        /// </summary>
        public override NumberFormat OutputFormat => NumberFormats.DefaultDouble;
        // 6.2170000000000E+081 -> 6.2170000000000E+81
        public static String RemodeExponentLeadingZero(String text) => text.Replace("E+000", "").ReplaceByRegex("((E|e)(\\+|\\-))0{1,2}", m => m.Groups[1].Value, RegexOptions.None);
        #endregion
        #region Epsilon
        public double Epsilon
        {
            get => __epsilon;
            set => __epsilon = value.LimitMin(0);
        }
        #endregion
        #region Error of Calculate
        public double Error
        {
            get => __double_error;
            set => __double_error = value.LimitMin(0);
        }
        #endregion
        #region Comparison
        /// <summary>
        /// Default tolerance. MayEquals compares it against squared differences, so 1e-10 still
        /// matches values about 1e-5 apart.
        /// </summary>
        double __double_error = 1E-10;
        double __epsilon = Double.Epsilon * 256;
        #region Error
        /// <summary>
        /// Scales the tolerance by the size of compareValue, held to at most 1, and keeps it at or
        /// above the epsilon floor. So 0.5 gives 5e-11, 1000 gives 1e-10, and 0 gives the floor of
        /// 256 times Double.Epsilon.
        /// </summary>
        public double GetErrorValue(double compareValue) => (Math.Abs(compareValue).LimitMax(1) * __double_error).LimitMin(__epsilon);
        public double GetErrorValue(double compareValueA, double compareValueB) => GetErrorValue(Math.Max(Math.Abs(compareValueA), Math.Abs(compareValueB)));
        #endregion
        #region Real Area of Error
        public bool MayEquals(double one, double other) => MayEquals(one, other, __double_error);
        /// <summary>
        /// Two tests must both pass: the squared difference must be within error, and its fourth
        /// power must be within the larger square times error. For 100 against 100.001 the squared
        /// difference is 1e-6, which already exceeds 1e-10, so the result is false. A NaN on either
        /// side makes both comparisons false.
        /// </summary>
        public bool MayEquals(double one, double other, double error)
        {
            double dt = one - other;
            return (dt * dt) <= error && (dt * dt * dt * dt) <= (Math.Max(one * one, other * other) * error);
        }
        #endregion
        #endregion
        #region Method
        /// <summary>
        /// Replaces only log, power and pow; the arithmetic and bitwise slots keep whatever the
        /// caller passed in.
        /// </summary>
        protected override void SetFunc(ref Func<double, double, double> add, ref Func<double, double, double> subtract,
        ref Func<double, double, double> multiply, ref Func<double, double, double> divide, ref Func<double, double, double> modulo, ref Func<double, double, double> power, ref Func<double, double, double> log,
		ref Func<double, double, double> and, ref Func<double, double, double> or, ref Func<double, double, double> exclusiveOr, ref Func<double, double, Boolean> andAlso, ref Func<double, double, Boolean> orElse,
		ref Func<double, int, double> leftShift, ref Func<double, int, double> rightShift, ref Func<double, int, double> pow)
		{
            log = Math.Log;
            power = Math.Pow;
            pow = OperationInfoFloat.Function.Pow;
        }
        protected override void SetFunc(ref Func<double, double> negate, ref Func<double, double> not, ref Func<double, double> onesComplement, ref Func<double, double> reciprocal, ref Func<double, double> abs, ref Func<double, double> sqrt, ref Func<double, double> exp, ref Func<double, double> ln)
        {
            abs = Math.Abs;
            ln = Math.Log;
            exp = Math.Exp;
            sqrt = Math.Sqrt;
            reciprocal = OperationInfoFloat.Function.Reciprocal;
        }
        protected override void SetFunc(ref Func<double, double> sin, ref Func<double, double> cos, ref Func<double, double> tan, ref Func<double, double> asin, ref Func<double, double> acos, ref Func<double, double> atan, ref Func<double, double> sinh, ref Func<double, double> cosh, ref Func<double, double> tanh)
        {
            sin = Math.Sin;
            cos = Math.Cos;
            tan = Math.Tan;
            asin = Math.Asin;
            acos = Math.Acos;
            atan = Math.Atan;
            sinh = Math.Sinh;
            cosh = Math.Cosh;
            tanh = Math.Tanh;
        }
        #endregion
    }
}
