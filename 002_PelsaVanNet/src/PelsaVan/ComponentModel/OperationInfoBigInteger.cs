/*
 * Supplies BigInteger arithmetic, parsing and formatting to the generic operation framework.
 * Parsing and formatting go through the shared TryParseCore and ToStringCore helpers, which this
 * class supplies with BigInteger-specific primitives. The SetFunc overloads fill delegate slots
 * for binary, unary and trigonometric operations, and slots they do not assign keep whatever the
 * caller passed in. The nested Function class computes square roots and powers exactly on the
 * integer's bits. Logarithms, exp and the trigonometric functions convert to double, compute
 * there, and truncate the result back to an integer.
 */
using System;
using System.Numerics;
using PelsaVan.Text;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using PelsaVan.Numerics;
using System.Globalization;
using PelsaVan.Reflection;

namespace PelsaVan.ComponentModel
{
    public class OperationInfoBigInteger : OperationInfoComparable<BigInteger>
    {
        public override bool IsSameValue(BigInteger value, int compareValue)
        {
            return value == compareValue;
        }

        /// <summary>
        /// There is no reserved invalid value, so every BigInteger passes.
        /// </summary>
        public override bool IsValid(BigInteger value)
        {
            return true;
        }

        public override BigInteger ConstInt(int value)
        {
            return value;
        }

        public override BigInteger ConstReal(double value)
        {
            // The explicit conversion drops the fraction toward zero, so 2.9 gives 2 and -2.9
            // gives -2. NaN or infinity throws OverflowException.
            return (BigInteger)value;
        }

        public override bool IsParseDefined
        {
            get { return true; }
        }

        public override bool TryParse(String s, NumberFormat format, out BigInteger result)
        {
            return TryParseCore(s, format, out result);
        }

        internal sealed override bool TryParseBase(String s, NumberStyles style, IFormatProvider provider, out BigInteger result)
        {
            // Delegates to BigInteger.TryParse with exactly the style and provider it is given.
            return BigInteger.TryParse(s, style, provider, out result);
        }

        internal sealed override BigInteger FromExInt(BigInteger integer)
        {
            return integer;
        }

        internal sealed override String ToStringBase(BigInteger value, String format, NumberFormatInfo formatInfo)
        {
            return value.ToString(format, formatInfo);
        }

        internal sealed override BigInteger ToExInt(BigInteger value)
        {
            return value;
        }

        /// <summary>
        /// Large values lose precision, and values beyond the double range become positive or
        /// negative infinity.
        /// </summary>
        internal sealed override double ToDouble(BigInteger value)
        {
            return (Double)value;
        }

        public override String ToString(BigInteger value, NumberFormat format)
        {
            return ToStringCore(value, format);
        }

        internal sealed override bool IsInteger
        {
            get { return true; }
        }

        public override NumberFormat OutputFormat
        {
            get { return NumberFormats.DefaultLong; }
        }

        /// <summary>
        /// The and, or, exclusiveOr, andAlso, orElse, leftShift and rightShift slots are not
        /// assigned here. power takes a BigInteger exponent and pow takes an int exponent.
        /// </summary>
        protected override void SetFunc(ref Func<BigInteger, BigInteger, BigInteger> add, ref Func<BigInteger, BigInteger, BigInteger> subtract, ref Func<BigInteger, BigInteger, BigInteger> multiply, ref Func<BigInteger, BigInteger, BigInteger> divide, ref Func<BigInteger, BigInteger, BigInteger> modulo, ref Func<BigInteger, BigInteger, BigInteger> power, ref Func<BigInteger, BigInteger, BigInteger> log, ref Func<BigInteger, BigInteger, BigInteger> and, ref Func<BigInteger, BigInteger, BigInteger> or, ref Func<BigInteger, BigInteger, BigInteger> exclusiveOr, ref Func<BigInteger, BigInteger, bool> andAlso, ref Func<BigInteger, BigInteger, bool> orElse, ref Func<BigInteger, int, BigInteger> leftShift, ref Func<BigInteger, int, BigInteger> rightShift, ref Func<BigInteger, int, BigInteger> pow)
        {
            log = Function.Log;
            power = Function.Power;
            pow = BigInteger.Pow;
            add = BigInteger.Add;
            subtract = BigInteger.Subtract;
            multiply = BigInteger.Multiply;
            divide = BigInteger.Divide;
            modulo = BigInteger.Remainder;
        }

        /// <summary>
        /// The negate, not, onesComplement and reciprocal slots keep the delegates they came in
        /// with.
        /// </summary>
        protected override void SetFunc(ref Func<BigInteger, BigInteger> negate, ref Func<BigInteger, BigInteger> not, ref Func<BigInteger, BigInteger> onesComplement, ref Func<BigInteger, BigInteger> reciprocal, ref Func<BigInteger, BigInteger> abs, ref Func<BigInteger, BigInteger> sqrt, ref Func<BigInteger, BigInteger> exp, ref Func<BigInteger, BigInteger> ln)
        {
            abs = BigInteger.Abs;
            ln = Function.Ln;
            exp = Function.Exp;
            sqrt = Function.Sqrt;
        }

        protected override void SetFunc(ref Func<BigInteger, BigInteger> sin, ref Func<BigInteger, BigInteger> cos, ref Func<BigInteger, BigInteger> tan, ref Func<BigInteger, BigInteger> asin, ref Func<BigInteger, BigInteger> acos, ref Func<BigInteger, BigInteger> atan, ref Func<BigInteger, BigInteger> sinh, ref Func<BigInteger, BigInteger> cosh, ref Func<BigInteger, BigInteger> tanh)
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
            public static BigInteger Sqrt(BigInteger value)
            {
                // Computes a floor square root of the magnitude, two bits at a time from the most
                // significant byte, and then gives the result the input's sign. Sqrt(10) gives 3
                // and Sqrt(-9) gives -3.
                var sign = value.Sign;
                value = BigInteger.Abs(value);
                var bytes = value.ToByteArray();
                BigInteger c = 0;
                BigInteger d = 0;
                BigInteger guess = 0;
                // d is the running remainder and c stays equal to 2 * guess after each step. The
                // trial value after ++c is 4 * oldGuess + 1. Tracing 9, whose bit pairs are 00 00
                // 10 01: the third pair gives d=2 and c=1, so guess=1. The fourth gives d=5 and
                // c=5, so guess=3 with remainder 0.
                for (var i = bytes.Length - 1; 0 <= i; i--)
                {
                    var j = 0xC0;
                    for (var k = 6; 0 <= k; k -= 2)
                    {
                        guess <<= 1;
                        c <<= 1;
                        d <<= 2;
                        // The mask j walks 0xC0, 0x30, 0x0C and 0x03, and shifting by k brings the
                        // selected bit pair down to the low two bits.
                        d |= (j & bytes[i]) >> k;
                        if (d < ++c)
                        {
                            c--;
                        }
                        else
                        {
                            d -= c;
                            c++;
                            guess++;
                        }
                        j >>= 2;
                    }
                }

                return guess * sign;
            }

            public static BigInteger Power(BigInteger value, BigInteger @base)
            {
                // @base is the exponent and value is the number being raised. Zero raised to a
                // negative exponent is rejected.
                Checker.ArgumentTrue(@base >= 0 || value != 0, 1);

                BigInteger result = 1;
                // An even exponent always gives a positive result, and an odd exponent keeps
                // value's sign. Zero counts as even, so Power(0, 0) returns 1.
                int sign = (@base.IsEven ? 1 : value.Sign);
                if (0 < @base)
                {
                    value = BigInteger.Abs(value);
                    // Square-and-multiply over the exponent's bits, read least significant first,
                    // since ToByteArray is little-endian. For 3 to the power 5 (bits 101): result
                    // becomes 3, value squares to 9 and then 81, and result becomes 3 * 81 = 243.
                    // Zero bytes only square value and leave result unchanged.
                    var bytes = @base.ToByteArray();
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        // j is a byte, so shifting 128 left wraps to 0 and ends the loop after
                        // eight bits.
                        for (byte j = 1; j != 0; j <<= 1)
                        {
                            if ((bytes[i] & j) != 0)
                            {
                                result *= value;
                            }
                            value *= value;
                        }
                    }
                }
                else if (@base < 0)
                {
                    // For a negative exponent the true result is a fraction unless |value| is 1.
                    // Any larger magnitude truncates to 0, while 1 and -1 keep 1 times the sign.
                    // Power(-1, -3) gives -1.
                    if (value < -1 || 1 < value)
                    {
                        result = 0;
                    }
                }
                return result * sign;
            }

            public static BigInteger Log(BigInteger value, BigInteger @base)
            {
                // The double result is truncated. Log(100, 10) gives 2, but a zero or negative
                // value gives an infinity or NaN, and converting that throws OverflowException.
                return (BigInteger)BigInteger.Log(value, (Double)@base);
            }

            public static BigInteger Ln(BigInteger value)
            {
                return (BigInteger)BigInteger.Log(value);
            }

            public static BigInteger Exp(BigInteger value)
            {
                // The double result is truncated, so Exp(2), which is 7.389, gives 7.
                return (BigInteger)Math.Exp((Double)value);
            }

            public static BigInteger Sin(BigInteger value)
            {
                // The result is truncated, so every sine value strictly between -1 and 1 becomes
                // 0. Sin(1), which is 0.84, gives 0.
                return (BigInteger)Math.Sin((Double)value);
            }

            public static BigInteger Cos(BigInteger value)
            {
                return (BigInteger)Math.Cos((Double)value);
            }

            public static BigInteger Tan(BigInteger value)
            {
                return (BigInteger)Math.Tan((Double)value);
            }

            public static BigInteger Acos(BigInteger value)
            {
                return (BigInteger)Math.Acos((Double)value);
            }

            public static BigInteger Asin(BigInteger value)
            {
                return (BigInteger)Math.Asin((Double)value);
            }

            public static BigInteger Atan(BigInteger value)
            {
                return (BigInteger)Math.Atan((Double)value);
            }

            public static BigInteger Sinh(BigInteger value)
            {
                return (BigInteger)Math.Sinh((Double)value);
            }

            public static BigInteger Cosh(BigInteger value)
            {
                return (BigInteger)Math.Cosh((Double)value);
            }

            public static BigInteger Tanh(BigInteger value)
            {
                return (BigInteger)Math.Tanh((Double)value);
            }
        }
    }
}
