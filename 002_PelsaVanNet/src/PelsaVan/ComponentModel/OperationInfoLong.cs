using System;

namespace PelsaVan.ComponentModel
{
    /// <summary>
    /// 演算に使用する型の定義情報です。
    /// </summary>
    public class OperationInfoLong : OperationInfoComparable<long>
    {
        /// <summary>
        /// 変数の型で <c>int</c> に相当する値に変換します。
        /// </summary>
        /// <param name="value"><c>int</c> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override long ConstInt(int value) { return unchecked((long)value); }
        /// <summary>
        /// 変数の型で <c>double</c> に相当する値に変換します。
        /// </summary>
        /// <param name="value"><c>double</c> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override long ConstReal(double value) { return unchecked((long)value); }
        /// <summary>
        /// エラー値を示す演算型フィールドの値を返します。
        /// </summary>
        /// <returns>エラー値を示す演算型フィールド の値。</returns>
        public override long ConstInvalid() { return long.MinValue; }

        public override bool IsSameValue(long value, int compareValue) { return value == compareValue; }
        /// <summary>
        /// Any result that equals long.MinValue also counts as invalid, not only the value from
        /// ConstInvalid.
        /// </summary>
        public override bool IsValid(long value) { return value != long.MinValue; }

        public override bool IsParseDefined { get { return true; } }
        /// <summary>
        /// TryParseCore lives in the base class; the long-specific primitive is TryParseBase below.
        /// </summary>
        public override bool TryParse(string s, Text.NumberFormat format, out long result) { return TryParseCore(s, format, out result); }
        internal sealed override bool TryParseBase(string s, System.Globalization.NumberStyles style, IFormatProvider provider, out long result)
        {
            // On failure, long.TryParse sets result to 0.
            return long.TryParse(s, style, provider, out result);
        }
        internal sealed override long FromExInt(System.Numerics.BigInteger integer)
        {
            // The explicit BigInteger-to-long conversion throws OverflowException when the value
            // lies outside the long range.
            return (long)integer;
        }
        internal sealed override string ToStringBase(long value, string format, System.Globalization.NumberFormatInfo formatInfo)
        {
            return value.ToString(format, formatInfo);
        }
        internal sealed override System.Numerics.BigInteger ToExInt(long value)
        {
            // Widening from long to BigInteger is exact.
            return value;
        }
        internal sealed override double ToDouble(long value)
        {
            // Above 2^53, values lose precision; for example, 2^53+1 becomes 2^53.
            return value;
        }
        /// <summary>
        /// long.MinValue is passed along with the value, the same value that marks invalid.
        /// </summary>
        public override string ToString(long value, Text.NumberFormat format) { return ToStringCore(value, format, long.MinValue); }

        /// <summary>
        /// 整数として使用する演算型であるかを示す値を取得します。
        /// </summary>
        internal sealed override bool IsInteger { get { return true; } }

        /// <summary>
        /// 出力する場合の書式を取得します。
        /// </summary>
        public override Text.NumberFormat OutputFormat
        {
            get { return PelsaVan.Text.NumberFormats.DefaultLong; }
        }
        /// <summary>
        /// Only log, power and pow are assigned here.
        /// </summary>
        protected override void SetFunc(
            ref Func<long, long, long> add,
            ref Func<long, long, long> subtract,
            ref Func<long, long, long> multiply,
            ref Func<long, long, long> divide,
            ref Func<long, long, long> modulo,
            ref Func<long, long, long> power,
            ref Func<long, long, long> log,
            ref Func<long, long, long> and,
            ref Func<long, long, long> or,
            ref Func<long, long, long> exclusiveOr,
            ref Func<long, long, bool> andAlso,
            ref Func<long, long, bool> orElse,
            ref Func<long, int, long> leftShift,
            ref Func<long, int, long> rightShift,
            ref Func<long, int, long> pow
        ) {
            log = BitLogic.Log;
            power = BitLogic.Pow;
            // Both power and pow bind BitLogic.Pow; the delegate types choose the (long,long) and
            // (long,int) forms.
            pow = BitLogic.Pow;
        }
        protected override void SetFunc(
            ref Func<long, long> negate,
            ref Func<long, long> not,
            ref Func<long, long> onesComplement,
            ref Func<long, long> reciprocal,
            ref Func<long, long> abs,
            ref Func<long, long> sqrt,
            ref Func<long, long> exp,
            ref Func<long, long> ln
        ) {
            // Math.Abs(long) throws OverflowException for long.MinValue.
            abs = Math.Abs;
            // The ln slot binds Function.Log, which is the natural logarithm.
            ln = Function.Log;
            exp = Function.Exp;
            sqrt = BitLogic.Sqrt;
        }
        /// <summary>
        /// Every trigonometric slot binds the truncating wrappers in Function.
        /// </summary>
        protected override void SetFunc(
            ref Func<long, long> sin,
            ref Func<long, long> cos,
            ref Func<long, long> tan,
            ref Func<long, long> asin,
            ref Func<long, long> acos,
            ref Func<long, long> atan,
            ref Func<long, long> sinh,
            ref Func<long, long> cosh,
            ref Func<long, long> tanh
        ) {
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
        /// <c>long</c> に対して数学関数を実行する関数です。
        /// </summary>
        public static class Function
		{
            /// <summary>
            /// 自然対数を返します。
            /// </summary>
            public static long Log(long value)
            {
                // For example, Log(10) = 2.302… truncates to 2.
                return (long)Math.Log(value);
            }
            public static long Exp(long value)
            {
                // For example, Exp(3) = 20.08 truncates to 20, and Exp(44) is about 1.28e19, which
                // is beyond the long range.
                return (long)Math.Exp(value);
            }
            /// <summary>
            /// サインを返します。
            /// </summary>
            public static long Sin(long value)
            {
                // The argument is in radians; for example, Sin(2) = 0.909 truncates to 0.
                return (long)Math.Sin(value);
            }
            /// <summary>
            /// コサインを返します。
            /// </summary>
            public static long Cos(long value)
            {
                // Cos(0) = 1 stays 1, and Cos(1) = 0.54 becomes 0.
                return (long)Math.Cos(value);
            }
            /// <summary>
            /// タンジェントを返します。
            /// </summary>
            public static long Tan(long value)
            {
                // For example, Tan(1) = 1.557 truncates to 1.
                return (long)Math.Tan(value);
            }

            /// <summary>
            /// アークコサインを返します。
            /// </summary>
            public static long Acos(long value)
            {
                // The input is only meaningful from -1 to 1; Acos(-1) = π gives 3, and Acos(1)
                // gives 0.
                return (long)Math.Acos(value);
            }
            /// <summary>
            /// アークサインを返します。
            /// </summary>
            public static long Asin(long value)
            {
                // Asin(1) = 1.5707… gives 1, and Asin(-1) gives -1.
                return (long)Math.Asin(value);
            }
            /// <summary>
            /// アークタンジェントを返します。
            /// </summary>
            public static long Atan(long value)
            {
                // Atan(1) = 0.785 gives 0; the result stays between -1 and 1 after truncation.
                return (long)Math.Atan(value);
            }
            /// <summary>
            /// ハイパボリック サイン値を返します。
            /// </summary>
            public static long Sinh(long value)
            {
                // For example, Sinh(2) = 3.62 truncates to 3.
                return (long)Math.Sinh(value);
            }
            /// <summary>
            /// ハイパボリック コサイン値を返します。
            /// </summary>
            public static long Cosh(long value)
            {
                // Cosh(0) = 1, and Cosh(3) = 10.07 gives 10.
                return (long)Math.Cosh(value);
            }
            /// <summary>
            /// ハイパボリック タンジェント値を返します。
            /// </summary>
            public static long Tanh(long value)
            {
                // Tanh(1) = 0.76 gives 0, while a large input such as 20 gives a double of 1.0 and
                // thus 1.
                return (long)Math.Tanh(value);
            }
        }
    }
}
