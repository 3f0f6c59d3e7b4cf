/*
 * Supplies decimal arithmetic, parsing and formatting to the operation framework. decimal.MinValue
 * is reserved as the invalid marker: ConstInvalid returns it and IsValid rejects it, so a genuine
 * MinValue result reads as invalid. Add, subtract, multiply, divide, remainder, negate and abs use
 * decimal operations directly. Every other function converts to double, computes there, and
 * converts back. That round trip loses decimal precision and throws OverflowException when the
 * double result is NaN, infinite or outside decimal's range.
 */
using System;
using PelsaVan.Text;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Numerics;
using PelsaVan.Reflection;

namespace PelsaVan.ComponentModel
{
    public class OperationInfoDecimal : OperationInfoComparable<Decimal>
    {
        public override Decimal ConstInt(int value)
        {
            return value;
        }

        public override Decimal ConstReal(double value)
        {
            // Throws OverflowException for NaN, infinity, or magnitudes beyond decimal's range.
            return (Decimal)value;
        }

        public override decimal ConstInvalid()
        {
            return decimal.MinValue;
        }

        public override bool IsSameValue(Decimal value, int compareValue)
        {
            return (value == compareValue);
        }

        public override bool IsValid(Decimal value)
        {
            return (value != decimal.MinValue);
        }

        public override bool IsParseDefined
        {
            get { return true; }
        }

        public override bool TryParse(String s, NumberFormat format, out Decimal result)
        {
            return TryParseCore(s, format, out result);
        }

        internal sealed override bool TryParseBase(String s, System.Globalization.NumberStyles style, IFormatProvider provider, out Decimal result)
        {
            return Decimal.TryParse(s, style, provider, out result);
        }

        internal sealed override decimal FromExInt(BigInteger integer)
        {
            // Throws OverflowException when the integer is outside decimal's range.
            return (decimal)integer;
        }

        internal sealed override String ToStringBase(Decimal value, String format, System.Globalization.NumberFormatInfo formatInfo)
        {
            return value.ToString(format, formatInfo);
        }

        internal sealed override BigInteger ToExInt(decimal value)
        {
            // The conversion truncates toward zero, so 2.7m gives 2 and -2.7m gives -2.
            return (BigInteger)value;
        }

        internal sealed override double ToDouble(decimal value)
        {
            return (Double)value;
        }

        public override String ToString(Decimal value, NumberFormat format)
        {
            return ToStringCore(value, format);
        }

        internal sealed override bool IsInteger
        {
            get { return false; }
        }

        public override NumberFormat OutputFormat
        {
            get { return NumberFormats.DefaultFloat; }
        }

        /// <summary>
        /// The bitwise, short-circuit and shift slots are not assigned here.
        /// </summary>
        protected override void SetFunc(ref Func<decimal, decimal, decimal> add, ref Func<decimal, decimal, decimal> subtract, ref Func<decimal, decimal, decimal> multiply, ref Func<decimal, decimal, decimal> divide, ref Func<decimal, decimal, decimal> modulo, ref Func<decimal, decimal, decimal> power, ref Func<decimal, decimal, decimal> log, ref Func<decimal, decimal, decimal> and, ref Func<decimal, decimal, decimal> or, ref Func<decimal, decimal, decimal> exclusiveOr, ref Func<decimal, decimal, bool> andAlso, ref Func<decimal, decimal, bool> orElse, ref Func<decimal, int, decimal> leftShift, ref Func<decimal, int, decimal> rightShift, ref Func<decimal, int, decimal> pow)
        {
            add = decimal.Add;
            subtract = decimal.Subtract;
            multiply = decimal.Multiply;
            divide = decimal.Divide;
            modulo = decimal.Remainder;
            power = Function.Power;
            log = Function.Log;
            pow = Function.Pow;
        }

        protected override void SetFunc(ref Func<decimal, decimal> negate, ref Func<decimal, decimal> not, ref Func<decimal, decimal> onesComplement, ref Func<decimal, decimal> reciprocal, ref Func<decimal, decimal> abs, ref Func<decimal, decimal> sqrt, ref Func<decimal, decimal> exp, ref Func<decimal, decimal> ln)
        {
            // The not and onesComplement slots keep the delegates they came in with.
            negate = decimal.Negate;
            reciprocal = Function.Reciprocal;
            abs = Math.Abs;
            ln = Function.Ln;
            exp = Function.Exp;
            sqrt = Function.Sqrt;
        }

        protected override void SetFunc(ref Func<decimal, decimal> sin, ref Func<decimal, decimal> cos, ref Func<decimal, decimal> tan, ref Func<decimal, decimal> asin, ref Func<decimal, decimal> acos, ref Func<decimal, decimal> atan, ref Func<decimal, decimal> sinh, ref Func<decimal, decimal> cosh, ref Func<decimal, decimal> tanh)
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
            public static decimal Reciprocal(decimal value)
            {
                // A zero input throws DivideByZeroException, since decimal division has no
                // infinity.
                return (decimal)1 / value;
            }

            public static decimal Sqrt(decimal value)
            {
                // A negative input gives NaN, and casting NaN to decimal throws OverflowException.
                return (decimal)Math.Sqrt(Decimal.ToDouble(value));
            }

            public static 		decimal Ln(decimal value)
            {
                // Ln(0) gives negative infinity and a negative input gives NaN, and either one
                // throws when cast back.
                return (decimal)Math.Log(Decimal.ToDouble(value));
            }

            public static 		decimal Log(decimal value, decimal newBase)
            {
                return (decimal)Math.Log(Decimal.ToDouble(value), Decimal.ToDouble(newBase));
            }

            public static 		decimal Power(decimal value, decimal power)
            {
                // Power(2, 0.5) returns about 1.41421356 with double precision. A negative base
                // with a fractional exponent gives NaN and throws.
                return (decimal)Math.Pow(Decimal.ToDouble(value), Decimal.ToDouble(power));
            }

            public static 		decimal Pow(decimal value, Int32 power)
            {
                // The int exponent goes straight to Math.Pow, so Pow(10, -2) gives 0.01.
                return (decimal)Math.Pow(Decimal.ToDouble(value), power);
            }

            public static 		decimal Exp(decimal value)
            {
                // Exp(66), about 4.6e28, still fits in decimal, but Exp(67), about 1.25e29,
                // exceeds decimal's maximum of about 7.9e28 and throws.
                return (decimal)Math.Exp(Decimal.ToDouble(value));
            }

            public static 		decimal Sin(decimal value)
            {
                // The trigonometric and hyperbolic functions below follow the same round trip, so
                // their results carry double precision only.
                return (decimal)Math.Sin(Decimal.ToDouble(value));
            }

            public static 		decimal Cos(decimal value)
            {
                return (decimal)Math.Cos(Decimal.ToDouble(value));
            }

            public static 		decimal Tan(decimal value)
            {
                return (decimal)Math.Tan(Decimal.ToDouble(value));
            }

            public static 		decimal Acos(decimal value)
            {
                return (decimal)Math.Acos(Decimal.ToDouble(value));
            }

            public static 		decimal Asin(decimal value)
            {
                return (decimal)Math.Asin(Decimal.ToDouble(value));
            }

            public static 		decimal Atan(decimal value)
            {
                return (decimal)Math.Atan(Decimal.ToDouble(value));
            }

            public static 		decimal Sinh(decimal value)
            {
                return (decimal)Math.Sinh(Decimal.ToDouble(value));
            }

            public static 		decimal Cosh(decimal value)
            {
                return (decimal)Math.Cosh(Decimal.ToDouble(value));
            }

            public static 		decimal Tanh(decimal value)
            {
                return (decimal)Math.Tanh(Decimal.ToDouble(value));
            }
        }
    }
}
