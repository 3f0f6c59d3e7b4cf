/*
 * DateTime values are treated as an offset from DateTime.MinValue. Numeric constants become that
 * many seconds after MinValue through the TimeSpan operation info, and comparing with an integer
 * subtracts MinValue and defers to the TimeSpan rules. Formatting puts a date pattern in front of
 * the time pattern that OperationInfoTimeSpan.ToTimeFormat builds. Parsing goes straight to
 * DateTime.TryParse.
 */
using System;
using PelsaVan.Text;

namespace PelsaVan.ComponentModel
{
    /// <summary>
    /// <see cref="DateTime"/> の演算を定義します。
    /// </summary>
    public class OperationInfoDateTime : OperationInfoComparable<DateTime>
    {
        /// <summary>
        /// 変数の型で <see cref="int"/> に相当する値に変換します。
        /// </summary>
        /// <param name="sec"><see cref="int"/> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override DateTime ConstInt(int sec) { return ConstReal(sec); }
        /// <summary>
        /// 変数の型で <see cref="double"/> に相当する値に変換します。
        /// </summary>
        /// <param name="sec"><c>double</c> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override DateTime ConstReal(double sec) { return DateTime.MinValue + OperationInfo.Info<TimeSpan>().ConstReal(sec); }
        /// <summary>
        /// エラー値を示す演算型フィールドの値を返します。
        /// </summary>
        /// <returns>エラー値を示す演算型フィールド の値。</returns>
        public override DateTime ConstInvalid() { return DateTime.MinValue; }

        /// <summary>
        /// Subtracting MinValue yields the elapsed TimeSpan, so MinValue plus 5 seconds compared
        /// with 5 becomes a 5-second TimeSpan checked by the TimeSpan rules.
        /// </summary>
        public override bool IsSameValue(DateTime value, int compareValue) { return OperationInfo.Info<TimeSpan>().IsSameValue(value - DateTime.MinValue, compareValue); }
        /// <summary>
        /// Every value passes, including the MinValue returned by ConstInvalid.
        /// </summary>
        public override bool IsValid(DateTime value) { return true; }

        public override bool IsParseDefined { get { return true; } }
        /// <summary>
        /// The format argument is not used; parsing follows DateTime.TryParse's own culture rules.
        /// </summary>
        public override bool TryParse(string s, Text.NumberFormat format, out DateTime result) { return DateTime.TryParse(s, out result); }
        /// <summary>
        /// 変数に相当する値を文字列に変換します。
        /// </summary>
        /// <param name="value">変換する値。</param>
        /// <param name="format">変換時のオプション。</param>
        /// <returns>変換文字列。</returns>
        public override string ToString(DateTime value, Text.NumberFormat format)
        {
            var result = value.ToString(ToTimeFormat(format));
            // The width starts at 19, the length of "yyyy/MM/dd HH:mm:ss", and adds the decimal
            // digits plus one for the point; with 3 digits it is 23. Only a non-null format with a
            // positive Length is padded.
            if (format != null && format.Length > 0)
                result = OperationInfoConverter.ToString(result, 19 + (format.Style.AllowDecimalPoint() ? format.Format.NumberDecimalDigits + 1 : 0), format.Style.Alignment(), "*");
            return result;
        }
        public static string ToTimeFormat(Text.NumberFormat format)
        {
            // A null format gives the full zero-padded pattern with milliseconds.
            if (format == null) return "yyyy/MM/dd HH:mm:ss.fff";
            // AllowExponent switches to the unpadded y/M/d date form.
            return (format.Style.AllowExponent() ? "y/M/d " : "yyyy/MM/dd ") + OperationInfoTimeSpan.ToTimeFormat(format);
        }

        #region ユーティリティ

        /// <summary>
        /// 小さな誤差を許容して等しいかを調べます。
        /// </summary>
        /// <param name="x">左辺。</param>
        /// <param name="y">右辺。</param>
        public static bool MiliEquals(DateTime x, DateTime y)
        {
            // The tolerance is strictly below one millisecond, which is 10,000 ticks. A difference
            // of 9,999 ticks counts as equal, and 10,000 does not.
            return Math.Abs(x.Ticks - y.Ticks) < TimeSpan.TicksPerMillisecond * 1;
        }
        #endregion
    }
}
