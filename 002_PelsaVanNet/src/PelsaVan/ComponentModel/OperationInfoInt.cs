/*
 * Describes how int values are built, checked, parsed, printed and computed for the generic
 * operation framework. int.MinValue is reserved as the invalid value, so a real int.MinValue also
 * counts as invalid. Parsing and printing go through the base class core helpers, with
 * int.TryParse and int.ToString as the primitives. The SetFunc overrides take log, power and
 * square root from BitLogic and the transcendental slots from the nested Function class, which
 * works in double and truncates.
 */
namespace PelsaVan.ComponentModel
{
	using System;
	using System.Numerics;
    using PelsaVan.Text;
    public class OperationInfoInt : OperationInfoComparable<int>
	{
        #region Constant Data
        public override int ConstInt(int value) => value;
        /// <summary>
        /// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public override int ConstReal(double value) => (int)value;
        public override int ConstInvalid() => int.MinValue;
        public override bool IsSameValue(int value, int compareValue) => value == compareValue;
        public override bool IsValid(int value) => int.MinValue != value;
        #endregion
        #region Parse and ToString
        public override bool IsParseDefined => true;
        public override bool TryParse(string s, NumberFormat format, out int result) => TryParseCore(s, format, out result);
        internal override sealed bool TryParseBase(string s, System.Globalization.NumberStyles style, IFormatProvider provider, out int result) => int.TryParse(s, style, provider, out result);
        /// <summary>
        /// The explicit BigInteger-to-int conversion throws OverflowException for values outside
        /// the int range.
        /// </summary>
        internal override sealed int FromExInt(BigInteger integer) => (int)integer;
        internal override sealed string ToStringBase(int value, String format, System.Globalization.NumberFormatInfo formatInfo) => value.ToString(format, formatInfo);
        internal override sealed BigInteger ToExInt(int value) => (BigInteger)value;
        internal override sealed double ToDouble(int value) => value;
        /// <summary>
        /// Passes the invalid sentinel int.MinValue to the shared formatter along with the value.
        /// </summary>
        public override string ToString(int value, NumberFormat format) => ToStringCore(value, format, int.MinValue);
        internal override sealed bool IsInteger => true;
        public override NumberFormat OutputFormat => NumberFormats.DefaultInt;
        #endregion
        #region Method
        protected override void SetFunc(ref Func<int, int, int> add, ref Func<int, int, int> subtract,
        ref Func<int, int, int> multiply, ref Func<int, int, int> divide, ref Func<int, int, int> modulo, ref Func<int, int, int> power, ref Func<int, int, int> log,
		ref Func<int, int, int> and, ref Func<int, int, int> or, ref Func<int, int, int> exclusiveOr, ref Func<int, int, Boolean> andAlso, ref Func<int, int, Boolean> orElse,
		ref Func<int, int, int> leftShift, ref Func<int, int, int> rightShift, ref Func<int, int, int> pow)
        {
            log = BitLogic.Log;
            // power and pow share the one BitLogic.Pow delegate, because both slots take an int
            // exponent here.
            pow = power = BitLogic.Pow;
        }
	    /// <summary>
	    /// negate, not, onesComplement and reciprocal are left as passed in.
	    /// </summary>
	    protected override void SetFunc(ref Func<int, int> negate, ref Func<int, int> not, ref Func<int, int> onesComplement, ref Func<int, int> reciprocal, ref Func<int, int> abs, ref Func<int, int> sqrt, ref Func<int, int> exp, ref Func<int, int> ln)
	    {
	        abs = Math.Abs;
            ln = Function.Log;
            exp = Function.Exp;
            sqrt = BitLogic.Sqrt;
	    }
	    protected override void SetFunc(ref Func<int, int> sin, ref Func<int, int> cos, ref Func<int, int> tan, ref Func<int, int> asin, ref Func<int, int> acos, ref Func<int, int> atan, ref Func<int, int> sinh, ref Func<int, int> cosh, ref Func<int, int> tanh)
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
        /// <summary>
        /// Each function evaluates in double and casts back, dropping the fraction: Sin(1) is 0,
        /// Exp(2) is 7 and Log(10) is 2.
        /// </summary>
        public static class Function
        {
            public static int Log(int value) => (int)Math.Log(value);
            public static int Exp(int value) => (int)Math.Exp(value);
            public static int Sin(int value) => (int)Math.Sin(value);
            public static int Cos(int value) => (int)Math.Cos(value);
            public static int Tan(int value) => (int)Math.Tan(value);
            public static int Acos(int value) => (int)Math.Acos(value);
            public static int Asin(int value) => (int)Math.Asin(value);
            public static int Atan(int value) => (int)Math.Atan(value);
            public static int Sinh(int value) => (int)Math.Sinh(value);
            public static int Cosh(int value) => (int)Math.Cosh(value);
            public static int Tanh(int value) => (int)Math.Tanh(value);
        }
        #endregion
    }
}
