/*
 * TimeSpan values are measured in seconds. Constants go through FromSeconds, and integer
 * comparison checks TotalSeconds with the double tolerance of OperationInfoDouble.Info.MayEquals.
 * Formatting writes a sign and a day count, then formats the rest as a time of day through the
 * DateTime pattern from ToTimeFormat, a pattern OperationInfoDateTime also reuses. The static
 * ToString(TimeSpan) gives a readable days/h/m/s form instead.
 */
using System;
using System.Linq;
using PelsaVan.Text;

namespace PelsaVan.ComponentModel
{
    /// <summary>
    /// <see cref="TimeSpan"/> の演算を定義します。
    /// </summary>
    public class OperationInfoTimeSpan : OperationInfoComparable<TimeSpan>
    {
        /// <summary>
        /// 変数の型で <c>int</c> に相当する値に変換します。
        /// </summary>
        /// <param name="sec"><c>int</c> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override TimeSpan ConstInt(int sec) { return TimeSpan.FromSeconds(sec); }
        /// <summary>
        /// 変数の型で <c>double</c> に相当する値に変換します。
        /// </summary>
        /// <param name="sec"><c>double</c> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override TimeSpan ConstReal(double sec) { return TimeSpan.FromSeconds(sec); }
        /// <summary>
        /// エラー値を示す演算型フィールドの値を返します。
        /// </summary>
        /// <returns>エラー値を示す演算型フィールド の値。</returns>
        public override TimeSpan ConstInvalid() { return TimeSpan.Zero; }

        /// <summary>
        /// For example, 90 seconds compared with 90 compares 90.0 with 90.
        /// </summary>
        public override bool IsSameValue(TimeSpan value, int compareValue)
        { return OperationInfoDouble.Info.MayEquals(value.TotalSeconds, compareValue); }
        /// <summary>
        /// Every value passes, including the Zero value returned by ConstInvalid.
        /// </summary>
        public override bool IsValid(TimeSpan value) { return true; }

        public override bool IsParseDefined { get { return true; } }
        /// <summary>
        /// The format argument is not used.
        /// </summary>
        public override bool TryParse(string s, Text.NumberFormat format, out TimeSpan result)
        { return TimeSpan.TryParse(s, out result); }
        /// <summary>
        /// 変数に相当する値を文字列に変換します。
        /// </summary>
        /// <param name="value">変換する値。</param>
        /// <param name="format">変換時のオプション。</param>
        /// <returns>変換文字列。</returns>
        public override string ToString(TimeSpan value, Text.NumberFormat format)
        {
			// The sign is taken before Duration makes the value positive; Duration throws
			// OverflowException for TimeSpan.MinValue.
			string sign = value < TimeSpan.Zero ? "-" : "";
			value = value.Duration();

			// With a null format, 1 day 2 hours becomes "1.02:00:00.000".
			if (0 < value.Days) sign += value.Days.ToString() + ".";
			// new DateTime() is 0001-01-01, and the days spill into the date, which the pattern
			// omits. Durations past the DateTime range make Add throw.
			string result = sign + new System.DateTime().Add(value).ToString(ToTimeFormat(format));
            // The width is Length + 8, plus one more with a decimal point; a Length of 3 with a
            // decimal point gives 12.
            if (format != null && format.Length > 0)
                result = OperationInfoConverter.ToString(result, format.Length + 8 + (format.Style.AllowDecimalPoint() ? 1 : 0), format.Style.Alignment(), "*");
			return result;
		}

        public static string ToTimeFormat(Text.NumberFormat format)
        {
            if (format == null) return "HH:mm:ss.fff";
            // AllowExponent selects unpadded hours, minutes and seconds.
            string baseString = format.Style.AllowExponent() ? "H:m:s" : "HH:mm:ss";
            // One 'f' is added per decimal digit, so 2 digits give "HH:mm:ss.ff".
            baseString = format.Style.AllowDecimalPoint() ?
                baseString + "." + StringExtensions.Repeat('f', format.Format.NumberDecimalDigits) : baseString;
            return baseString;
        }

        public static string ToString(TimeSpan value)
        {
            // The builder taken here goes back through ReturnString at the end.
            var builder = Text.StaticStringBuilder.Take();
            // level counts the units emitted so far; once one unit is emitted, every smaller unit
            // down to minutes follows.
            int level = 0;
            if (0 < value.Days)
            {
                builder.Append(value.Days.ToString()).Append(" days");
                level++;
            }
            if (0 < value.Hours || 0 < level)
            {
                if (0 < builder.Length) builder.Append(" ");
                builder.Append(value.Hours.ToString("D2")).Append(" h");
                level++;
            }
            if (0 < value.Minutes || 0 < level)
            {
                if (0 < builder.Length) builder.Append(" ");
                builder.Append(value.Minutes.ToString("D2")).Append(" m");
                level++;
            }
            // Seconds appear only without days, and tenths only without hours. For example, 1 day
            // 2 h 3 m gives "1 days 02 h 03 m", and 2 h 3 m 4 s gives "2 h 03 m 04 s".
            if (level <= 2)
            {
                if (0 < builder.Length) builder.Append(" ");
                builder.Append(value.Seconds.ToString("D2"));level++;
                if (level <= 2)
                {
                    builder.Append(".");
                    // Milliseconds / 100 truncates to tenths, so 560 ms gives 5.
                    builder.Append((value.Milliseconds / 100).ToString("D1"));
                }
                builder.Append(" s");
            }
            // Only the leading zeros of the first unit are trimmed; 0.5 s becomes "00.5 s", which
            // trims to ".5 s".
            var tmp = Text.StaticStringBuilder.ReturnString(builder).TrimStart('0');
            // The text always ends in a unit suffix, so it is never empty. A leading point gets a
            // "0" back, so zero prints as "0.0 s".
            return (tmp[0] == '.' ? "0" : "") + tmp;
        }
    }
}
