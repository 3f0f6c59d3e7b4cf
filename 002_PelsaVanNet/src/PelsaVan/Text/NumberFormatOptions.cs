/*
 * Extension methods that copy formatting settings between .NET NumberFormatInfo instances, build a
 * format specifier string from a NumberFormat's style, length and decimal digits, and perform
 * small string tasks. The copy helpers split the NumberFormatInfo properties into number,
 * currency, percent and symbol groups. SetValues runs all four group setters, and ToEditableCopy
 * uses it to fill a fresh instance. Each group setter checks that its target is writable before
 * assigning. The remaining helpers share no state with them: bracketing text, rendering a sequence
 * or "Invalid", building spreadsheet-style column letters, and inserting separators counted from
 * the right.
 */
namespace PelsaVan.Text
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>  NumberFormatInfoを取り扱います。 </summary>
    public static class NumberFormatOptions
    {
        /// <summary>  このインスタンスと同じ値を持つ読み取り専用のコピーを取得します。 </summary>
        public static NumberFormatInfo ToReadOnlyCopy(this NumberFormatInfo numberFormat)
        {
            Checker.NotNull(numberFormat, 1);
            // An instance that is already read-only is returned itself, not copied; otherwise
            // NumberFormatInfo.ReadOnly produces a read-only copy.
            var result = numberFormat.IsReadOnly
                ? numberFormat
                : NumberFormatInfo.ReadOnly(numberFormat);
            return result;
        }

        /// <summary>  このインスタンスと同じ値を持つ編集可能のコピーを取得します。 </summary>
        public static NumberFormatInfo ToEditableCopy(this NumberFormatInfo numberFormat)
        {
            Checker.NotNull(numberFormat, 1);
            // A new NumberFormatInfo starts from invariant culture values, and SetValues then
            // overwrites the grouped properties with the source's, so the result is writable even
            // when the source is read-only.
            var result = new NumberFormatInfo();
            SetValues(result, numberFormat);
            return result;
        }

        /// <summary>  値を設定します。 </summary>
        public static void SetValues(this NumberFormatInfo numberFormat, NumberFormatInfo setValues)
        {
            // SetValues checks nothing itself; the null and read-only checks run inside each group
            // setter, and the first of them in SetNumberPatterns runs before any property is
            // assigned.
            SetNumberPatterns(numberFormat, setValues);
            SetCurrencyPatterns(numberFormat, setValues);
            SetPercentPatterns(numberFormat, setValues);
            SetSymbols(numberFormat, setValues);
        }

        /// <summary>  通貨記号の表記パターンを設定します。 </summary>
        public static void SetCurrencyPatterns(this NumberFormatInfo numberFormat, NumberFormatInfo setValues)
        {
            Checker.NotNull(numberFormat, 1);
            Checker.ArgumentNotNull(setValues, 1);
            // The target must be writable because NumberFormatInfo setters reject changes on
            // read-only instances; the same three checks open each group setter.
            Checker.StateTrue(!numberFormat.IsReadOnly, 1);

            numberFormat.CurrencyDecimalDigits = setValues.CurrencyDecimalDigits;
            numberFormat.CurrencyDecimalSeparator = setValues.CurrencyDecimalSeparator;
            numberFormat.CurrencyGroupSeparator = setValues.CurrencyGroupSeparator;
            numberFormat.CurrencyGroupSizes = setValues.CurrencyGroupSizes;
            numberFormat.CurrencyNegativePattern = setValues.CurrencyNegativePattern;
            numberFormat.CurrencyPositivePattern = setValues.CurrencyPositivePattern;
            numberFormat.CurrencySymbol = setValues.CurrencySymbol;
        }

        /// <summary>  百分率記号の表記パターンを設定します。 </summary>
        public static void SetPercentPatterns(this NumberFormatInfo numberFormat, NumberFormatInfo setValues)
        {
            Checker.NotNull(numberFormat, 1);
            Checker.ArgumentNotNull(setValues, 1);
            Checker.StateTrue(!numberFormat.IsReadOnly, 1);

            numberFormat.PercentDecimalDigits = setValues.PercentDecimalDigits;
            numberFormat.PercentDecimalSeparator = setValues.PercentDecimalSeparator;
            numberFormat.PercentGroupSeparator = setValues.PercentGroupSeparator;
            numberFormat.PercentGroupSizes = setValues.PercentGroupSizes;
            numberFormat.PercentNegativePattern = setValues.PercentNegativePattern;
            numberFormat.PercentPositivePattern = setValues.PercentPositivePattern;
            numberFormat.PercentSymbol = setValues.PercentSymbol;
            numberFormat.PerMilleSymbol = setValues.PerMilleSymbol;
        }

        /// <summary>  数値記号の表記パターンを設定します。 </summary>
        public static void SetNumberPatterns(this NumberFormatInfo numberFormat, NumberFormatInfo setValues)
        {
            Checker.NotNull(numberFormat, 1);
            Checker.ArgumentNotNull(setValues, 1);
            Checker.StateTrue(!numberFormat.IsReadOnly, 1);

            numberFormat.DigitSubstitution = setValues.DigitSubstitution;
            numberFormat.NativeDigits = setValues.NativeDigits;
            numberFormat.NumberDecimalDigits = setValues.NumberDecimalDigits;
            numberFormat.NumberDecimalSeparator = setValues.NumberDecimalSeparator;
            numberFormat.NumberGroupSeparator = setValues.NumberGroupSeparator;
            numberFormat.NumberGroupSizes = setValues.NumberGroupSizes;
            numberFormat.NumberNegativePattern = setValues.NumberNegativePattern;
        }

        /// <summary>  単位記号の設定を行います。 </summary>
        public static void SetSymbols(this NumberFormatInfo numberFormat, NumberFormatInfo setValues)
        {
            Checker.NotNull(numberFormat, 1);
            Checker.ArgumentNotNull(setValues, 1);
            Checker.StateTrue(!numberFormat.IsReadOnly, 1);

            numberFormat.NaNSymbol = setValues.NaNSymbol;
            numberFormat.NegativeInfinitySymbol = setValues.NegativeInfinitySymbol;
            numberFormat.NegativeSign = setValues.NegativeSign;
            numberFormat.PositiveInfinitySymbol = setValues.PositiveInfinitySymbol;
            numberFormat.PositiveSign = setValues.PositiveSign;
        }

        /// <summary>  少数点以下表記桁数を設定します。 </summary>
        public static void SetDigits(this NumberFormatInfo numberFormat, int value)
        {
            Checker.NotNull(numberFormat, 1);
            // Applies one count to all three decimal-digit settings, so with value 2 the digitless
            // "C", "P" and "N" specifiers all show two decimal places.
            numberFormat.CurrencyDecimalDigits = value;
            numberFormat.PercentDecimalDigits = value;
            numberFormat.NumberDecimalDigits = value;
        }

        /// <summary>  複製を行い編集可能にします。 </summary>
        public static NumberFormatEditable ToEditableCopy(this NumberFormat format)
        {
            return new NumberFormatEditable(format);
        }

        /// <summary>  複製を行い読み取り専用にします。 </summary>
        public static NumberFormat ToReadOnlyCopy(this NumberFormatEditable format)
        {
            return new NumberFormat(format);
        }

        #region FormatText

        /// <summary>  表示形式書式文字列を作成します。 </summary>
        public static string FormatText(this NumberFormat format, bool integer = true, bool extended = false)
        {
            Checker.NotNull(format, 1);
            // Round-trip "R" applies only to non-integer output; for integers a RoundTrip style
            // falls through to the later checks.
            if (format.Style == ExtendedNumberStyles.RoundTrip && !integer)
            {
                return "R";
            }
            // Hex wins over every later style, and Length becomes the minimum digit count, so
            // Length 4 gives "X4" and Length 0 gives plain "X".
            if (format.Style.HexSpecifier())
            {
                return "X" + format.Length.ToFormatTextNum();
            }
            // B, O, V and W are not .NET standard specifiers and are produced only when the caller
            // passes extended = true.
            if (extended)
            {
                if (format.Style.BitSpecifier())
                {
                    return "B";
                }
                if (format.Style.OctSpecifier())
                {
                    return "O";
                }
                if (format.Style.CharWordSpecifier5())
                {
                    return "V";
                }
                if (format.Style.CharWordSpecifier())
                {
                    return "W";
                }
            }
            // Currency and percent are tested before the decimal-point flag, so a style allowing
            // both a currency symbol and a decimal point yields "C", not "F".
            if (format.Style.AllowCurrencySymbol())
            {
                return "C" + format.Format.CurrencyDecimalDigits.ToFormatTextNum(format.Length > 0);
            }
            if (format.Style.AllowPercentSymbol())
            {
                return "P" + format.Format.PercentDecimalDigits.ToFormatTextNum(format.Length > 0);
            }
            if (format.Style.AllowDecimalPoint())
            {
                // Exponent beats thousands: with a decimal point allowed, exponent gives "E",
                // thousands gives "N", otherwise "F". For example, thousands with
                // NumberDecimalDigits 2 gives "N2". A positive Length lets zero digits print as
                // "N0" instead of a bare "N".
                var result = (format.Style.AllowExponent() ? "E" : format.Style.AllowThousands() ? "N" : "F")
                    + format.Format.NumberDecimalDigits.ToFormatTextNum(format.Length > 0);
                return result;
            }
            if (integer)
            {
                // Integers get "D" with Length as the minimum digit count only when leading zeros
                // are allowed, so Length 5 yields "D5"; otherwise the result is a bare "D".
                var result = "D"
                    + (format.Style.AllowLeadingZero() ? format.Length.ToFormatTextNum() : "");
                return result;
            }
            // Reached only for non-integers whose style allows no decimal point; thousands
            // grouping gives "N", and anything else falls back to "G".
            if (format.Style.AllowThousands())
            {
                return "N" + format.Format.NumberDecimalDigits.ToFormatTextNum(format.Length > 0);
            }
            return "G";
        }

        /// <summary>  数字から表示形式の一部に変換します。 </summary>
        private static string ToFormatTextNum(this int value, bool allow0 = false)
        {
            // Zero prints as "0" only when allow0 is set. Zero without it, and any negative value,
            // give an empty string, which leaves the specifier at its default precision.
            if (value == 0 && allow0)
            {
                return 0.ToString();
            }
            var result = value > 0 ? value.ToString() : "";
            return result;
        }

        #endregion FormatText

        #region  tool

        /// <summary>  文字列の前後を記録文字列で囲います。 </summary>
        public static string ToCatched(this string text,
            string catcher = "[]")
        {
            Checker.ArgumentNotNull(catcher, 1);
            if (catcher.Length == 0)
            {
                return text;
            }
            // The catcher is split at its midpoint, so "[]" gives "[text]". An odd-length "<|>"
            // splits at 1 to give "<text|>", and a single character such as "'" is placed on both
            // sides.
            var middle = catcher.Length / 2;
            var result = catcher.Length == 1 ? catcher + text + catcher : catcher.Substring(0, middle) + text + catcher.Substring(middle);
            return result;
        }

        /// <summary>  列を文字列に変換しますが、不正の場合は "Invalid" を指定して記録文字列で囲います。 </summary>
        public static string ToStringValid<T>(this bool checkValid,
            IEnumerable<T> data,
            string separator = " ",
            string catcher = "[]")
        {
            Checker.ArgumentNotNull(separator, 1);
            string valueString;
            // Either a false flag or a null sequence produces the word Invalid, bracketed with the
            // same catcher as valid output, e.g. "[Invalid]".
            if (checkValid && data != null)
            {
                valueString = data.ToStrings().ToSingleString(separator);
            }
            else
            {
                valueString = "Invalid";
            }
            var result = valueString.ToCatched(catcher);
            return result;
        }

        /// <summary>  列を文字列に変換しますが、不正の場合は "Invalid" を指定して記録文字列で囲います。 </summary>
        public static string ToStringValid<T>(this bool checkValid, params T[] fields)
        {
            // Forwards the params array with the default separator and brackets; this
            // three-argument call resolves to the IEnumerable overload.
            var result = checkValid.ToStringValid(fields, " ", "[]");
            return result;
        }

        #endregion tool

        /// <summary>
        /// Converts index to Excel Column letter.
        /// </summary>
        public static string ToExcelColumnLabel(this int index)
        {
            if (index < 0)
            {
                // Negatives map through -index - 1, so -1 becomes "-A" and -2 becomes "-B", which
                // keeps the label "A" for zero unique.
                var result_neg = "-" + (-index - 1).ToExcelColumnLabel();
                return result_neg;
            }
            var result = new string
                (index
                .ToExcelColumnLabelCore()
                .Select(c_num => (char)c_num)
                .ToArray());
            return result;
        }

        /// <summary>  数値を列指定文字に変更します。 </summary>
        private static IEnumerable<int> ToExcelColumnLabelCore(this int index)
        {
            // Indexes 0 to 25 map directly to the letter codes 'A' + index; the codes are turned
            // into chars by ToExcelColumnLabel.
            if (index < 26)
            {
                return ('A' + index).Cash().Repeat(1);
            }
            // Subtracting 26 before dividing makes the prefix one-based. Index 26 becomes 0,
            // giving prefix "A" and last letter 'A', so "AA". Index 52 becomes 26, giving prefix 1
            // → "B" and 26 % 26 → 'A', so "BA".
            index -= 26;
            var result = (index / 26).ToExcelColumnLabelCore()
                .ConcatItem('A' + (index % 26));
            return result;
        }

        #region InsertEachInterval

        /// <summary>  文字列の間に一定間隔で文字列を挿入します。 </summary>
        public static string InsertEachInterval(this string baseString, string insertString, int intervalIndex)
        {
            if (insertString == null || insertString.Length == 0)
            {
                return baseString;
            }

            // The interval is checked only when there is something to insert; a null or empty
            // insertString returns baseString even with a zero interval.
            Checker.ArgumentTrue(intervalIndex > 0, 1);

            var sb = StaticStringBuilder.Take();
            // restIndex is the start of the rightmost full chunk. Chunks are prepended from right
            // to left, so the grouping counts from the end of the string.
            var restIndex = baseString.Length - intervalIndex;
            if (restIndex >= 0)
            {
                sb.Insert(0, baseString.Substring(restIndex, intervalIndex));
                restIndex -= intervalIndex;
                while (restIndex >= 0)
                {
                    sb.Insert(0, insertString);
                    sb.Insert(0, baseString.Substring(restIndex, intervalIndex));
                    restIndex -= intervalIndex;
                }
                // After the loop restIndex is negative, and intervalIndex + restIndex is the
                // length of the leftover head; a separator is added only if that head is
                // non-empty. For "1234567" with "," and 3, the chunks are "567", then ",234",
                // restIndex ends at -2, and the head length is 1, giving "1,234,567". For "123456"
                // the head is empty, so no leading comma appears.
                if (intervalIndex + restIndex > 0)
                {
                    sb.Insert(0, insertString);
                }
            }
            // When baseString is shorter than the interval, the block is skipped and intervalIndex
            // + restIndex equals the whole length, so "12" with interval 3 comes back unchanged.
            sb.Insert(0, baseString.Substring(0, intervalIndex + restIndex));

            // The builder obtained from Take is handed to ReturnString, which yields the result
            // string.
            return StaticStringBuilder.ReturnString(sb);
        }

        #endregion InsertEachInterval
    }
}
