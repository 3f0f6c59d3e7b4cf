/*
 * Nullable values are handled by forwarding constants, validity, parsing, formatting, comparison
 * and operators to the operation info of T, with null as the invalid value. In ordering, null
 * sorts below every value and is equal only to null. The SetFunc overrides wrap the operators of T
 * through the MakeFunc overloads, which return a null delegate when either the info for T or the
 * chosen operator is null. For binary operators, the isLifted flag decides whether a single null
 * operand yields null or the other operand.
 */
using System;
using PelsaVan.ComponentModel;

namespace PelsaVan.ComponentModel
{
    /// <summary>
    /// 演算に使用する型の定義情報です。
    /// </summary>
    public class OperationInfoNullable<T> : OperationInfo<T?> where T : struct
    {
        /// <summary>
        /// 変数の型で <c>int</c> に相当する値に変換します。
        /// </summary>
        /// <param name="value"><c>int</c> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override T? ConstInt(int value) { return OperationInfo.Info<T>().ConstInt(value); }
        /// <summary>
        /// 変数の型で <c>double</c> に相当する値に変換します。
        /// </summary>
        /// <param name="value"><c>double</c> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override T? ConstReal(double value) { return OperationInfo.Info<T>().ConstReal(value); }
        /// <summary>
        /// エラー値を示す演算型フィールドの値を返します。
        /// </summary>
        /// <returns>エラー値を示す演算型フィールド の値。</returns>
        public override T? ConstInvalid() { return null; }

        /// <summary>
        /// A null value never matches an integer.
        /// </summary>
        public override bool IsSameValue(T? value, int compareValue) { return value.HasValue && OperationInfo.Info<T>().IsSameValue(value.Value, compareValue); }
        /// <summary>
        /// 値が正当なものである場合は <c>true</c> 、そうでない場合は <c>false</c> を返します。
        /// </summary>
        /// <param name="value">検査する値。</param>
        /// <returns>値に誤りがない場合は <c>true</c> 。</returns>
        public override bool IsValid(T? value) { return value.HasValue && OperationInfo.Info<T>().IsValid(value.Value); }

        /// <summary>
        /// 文字列の解析が用意に可能な場合に <c>true</c> を返します。
        /// </summary>
        /// <returns>解析が用意に可能な場合に <c>true</c> 。</returns>
        public override bool IsParseDefined { get { return OperationInfo.Info<T>().IsParseDefined; } }
        /// <summary>
        /// 文字列を解析します。
        /// </summary>
        /// <param name="s">解析する文字列。</param>
        /// <param name="format">変換情報を含む文字列情報。</param>
        /// <param name="result">ターゲットの変数の変換結果。失敗すると型の初期値。</param>
        public override bool TryParse(string s, Text.NumberFormat format, out T? result)
        {
            T r;
            // On failure the result is null, not the default value of T.
            if (OperationInfo.Info<T>().TryParse(s, format, out r) == false)
            {
                result = null;
                return false;
            }
            result = r;
            return true;
        }

        /// <summary>
        /// 変数に相当する値を文字列に変換します。
        /// </summary>
        /// <param name="value">変換する値。</param>
        /// <param name="format">変換時のオプション。</param>
        /// <returns>変換文字列。</returns>
        public override string ToString(T? value, Text.NumberFormat format)
        {
            if (value.HasValue == false)
            {
                // The format is needed only for null values, since NaNSymbol is read from it;
                // non-null values pass the format on unchecked.
                Checker.ArgumentNotNull(format, 1);
                return format.Format.NaNSymbol;
            }
            string result = OperationInfo.Info<T>().ToString(value.Value, format);
            return result;
        }

        /// <summary>
        /// 入力する場合の書式を取得します。
        /// </summary>
        public override Text.NumberFormat InputFormat
        {
            // The input format is taken from the info for T.
            get { return OperationInfo.Info<T>().InputFormat; }
        }
        /// <summary>
        /// 出力する場合の書式を取得します。
        /// </summary>
        public override Text.NumberFormat OutputFormat
        {
            // The output format is taken from the info for T.
            get { return OperationInfo.Info<T>().OutputFormat; }
        }
        /// <summary>
        /// 2つのオブジェクトを比較し、相対的な大小関係を符号有りの整数として返し
        /// ます。
        /// </summary>
        /// <param name="x">比較対象のオブジェクト1。</param>
        /// <param name="y">比較対象のオブジェクト2。</param>
        /// <returns>オブジェクト x がオブジェクトyより小さい場合は"-1"、大きい場合は"1"、
        ///等しい場合は"0"。</returns>
        public override int Compare(T? x, T? y)
        {
            // Null ranks lowest: Compare(null, 5) is -1, Compare(5, null) is 1, and Compare(null,
            // null) is 0.
            if (!x.HasValue) return y.HasValue ? -1 : 0;
            return y.HasValue == false ? 1 : OperationInfo.Info<T>().Compare(x.Value, y.Value);
        }
        /// <summary>
        /// 2つのオブジェクトが等しいかどうかを示す値を返します。
        /// </summary>
        /// <param name="x">比較対象のオブジェクト1。</param>
        /// <param name="y">比較対象のオブジェクト2。</param>
        /// <returns>オブジェクト x がオブジェクト y と等しい場合は "true"、
        /// 等しくない場合は "false"。</returns>
        public override bool Equals(T? x, T? y)
        {
            // Two nulls are equal; null and a value are not equal.
            return x.HasValue ? (y.HasValue && OperationInfo.Info<T>().Equals(x.Value, y.Value)) : !y.HasValue;
        }
        /// <summary>
        /// A null operand is returned unchanged, so every lifted unary operator maps null to null.
        /// </summary>
        private static Func<T?, T?> MakeFunc(Func<OperationInfo<T>, Func<T, T>> funcGetter)
        {
            // When there is no info for T, the slot becomes null rather than a wrapper.
            var info = OperationInfo<T>.Info;
            if (info == null) return null;
            Func<T, T> func = funcGetter(info);
            if (func == null) return null;
            return (x) => x.HasValue ? func(x.Value) : x;
        }
        /// <summary>
        /// With isLifted false, a single null operand yields the other operand; with isLifted true,
        /// it yields null.
        /// </summary>
        private static Func<T?, T?, T?> MakeFunc(Func<OperationInfo<T>, Func<T, T, T>> funcGetter, bool isLifted = false)
        {
            var info = OperationInfo<T>.Info;
            if (info == null) return null;
            Func<T, T, T> func = funcGetter(info);
            if (func == null) return null;
            return (x, y) =>
            {
                if (x.HasValue && y.HasValue)
                    return func(x.Value, y.Value);
                // For example, with isLifted false, 3 and null give 3, and two nulls give null;
                // with isLifted true, 3 and null give null.
                return isLifted ? null : x ?? y;
            };
        }
        private static Func<T?, T?, bool> MakeFunc(Func<OperationInfo<T>, Func<T, T, bool>> funcGetter)
        {
            var info = OperationInfo<T>.Info;
            if (info == null) return null;
            Func<T, T, bool> func = funcGetter(info);
            if (func == null) return null;
            // Any null operand makes the result false, for both the andAlso and the orElse slots.
            return (x, y) => x.HasValue && y.HasValue && func(x.Value, y.Value);
        }
        private static Func<T?, int, T?> MakeFunc(Func<OperationInfo<T>, Func<T, int, T>> funcGetter)
        {
            var info = OperationInfo<T>.Info;
            if (info == null) return null;
            Func<T, int, T> func = funcGetter(info);
            if (func == null) return null;
            // Only the value is nullable; the int shift count is passed through unchanged.
            return (x, shift) => x.HasValue ? func(x.Value, shift) : x;
        }
        /// <summary>
        /// Every slot is overwritten, with null if T lacks that operator. Subtract, divide, modulo,
        /// power and log pass isLifted true; the other binary slots keep a lone non-null operand.
        /// </summary>
        protected override void SetFunc(
            ref Func<T?, T?, T?> add,
            ref Func<T?, T?, T?> subtract,
            ref Func<T?, T?, T?> multiply,
            ref Func<T?, T?, T?> divide,
            ref Func<T?, T?, T?> modulo,
            ref Func<T?, T?, T?> power,
            ref Func<T?, T?, T?> log,
            ref Func<T?, T?, T?> and,
            ref Func<T?, T?, T?> or,
            ref Func<T?, T?, T?> exclusiveOr,
            ref Func<T?, T?, bool> andAlso,
            ref Func<T?, T?, bool> orElse,
            ref Func<T?, int, T?> leftShift,
            ref Func<T?, int, T?> rightShift,
            ref Func<T?, int, T?> pow)
        {
            // Under Add, 3 and null give 3, because isLifted defaults to false.
            add = MakeFunc(info => info.Add);
            // Under Subtract, 3 and null give null rather than 3.
            subtract = MakeFunc(info => info.Subtract, true);
            multiply = MakeFunc(info => info.Multiply);
            divide = MakeFunc(info => info.Divide, true);
            modulo = MakeFunc(info => info.Modulo, true);
            power = MakeFunc(info => info.Power, true);
            log = MakeFunc(info => info.Log, true);
            and = MakeFunc(info => info.And);
            or = MakeFunc(info => info.Or);
            exclusiveOr = MakeFunc(info => info.ExclusiveOr);
            // The bool-returning overload handles both andAlso and orElse.
            andAlso = MakeFunc(info => info.AndAlso);
            orElse = MakeFunc(info => info.OrElse);
            // The int-count overload handles both shift slots and pow.
            leftShift = MakeFunc(info => info.LeftShift);
            rightShift = MakeFunc(info => info.RightShift);
            pow = MakeFunc(info => info.Pow);
        }
        /// <summary>
        /// Every unary slot uses the unary MakeFunc, so null stays null.
        /// </summary>
        protected override void SetFunc(
            ref Func<T?, T?> negate,
            ref Func<T?, T?> not,
            ref Func<T?, T?> onesComplement,
            ref Func<T?, T?> reciprocal,
            ref Func<T?, T?> abs,
            ref Func<T?, T?> sqrt,
            ref Func<T?, T?> exp,
            ref Func<T?, T?> ln)
        {
            negate = MakeFunc(info => info.Negate);
            not = MakeFunc(info => info.Not);
            onesComplement = MakeFunc(info => info.OnesComplement);
            reciprocal = MakeFunc(info => info.Reciprocal);
            abs = MakeFunc(info => info.Abs);
            sqrt = MakeFunc(info => info.Sqrt);
            exp = MakeFunc(info => info.Exp);
            ln = MakeFunc(info => info.Ln);
        }
        /// <summary>
        /// Each trigonometric slot uses the same unary lifting, so null stays null.
        /// </summary>
        protected override void SetFunc(
            ref Func<T?, T?> sin,
            ref Func<T?, T?> cos,
            ref Func<T?, T?> tan,
            ref Func<T?, T?> asin,
            ref Func<T?, T?> acos,
            ref Func<T?, T?> atan,
            ref Func<T?, T?> sinh,
            ref Func<T?, T?> cosh,
            ref Func<T?, T?> tanh)
        {
            sin = MakeFunc(info => info.Sin);
            cos = MakeFunc(info => info.Cos);
            tan = MakeFunc(info => info.Tan);
            asin = MakeFunc(info => info.Asin);
            acos = MakeFunc(info => info.Acos);
            atan = MakeFunc(info => info.Atan);
            sinh = MakeFunc(info => info.Sinh);
            cosh = MakeFunc(info => info.Cosh);
            tanh = MakeFunc(info => info.Tanh);
        }
    }
}
