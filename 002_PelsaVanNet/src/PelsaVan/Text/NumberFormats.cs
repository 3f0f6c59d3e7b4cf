/*
 * Builds the NumberFormat objects used to read and write numbers. Each factory method creates a
 * NumberFormatEditable from a style, an alignment and a length, then sets the digit count and the
 * NaN text. The static constructor turns some of these into shared defaults that the OperationInfo
 * classes return as output formats. GetNumberTexts derives a regular expression from a style and
 * uses it to pull number substrings out of free text.
 */
namespace PelsaVan.Text
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using NumberFormatInfo = System.Globalization.NumberFormatInfo;
    public static class NumberFormats
    {
        /// <summary>
        /// Hiding the inherited static Equals and ReferenceEquals with EditorBrowsable Never keeps
        /// them out of editor member lists for this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB) => Object.Equals(objA, objB);
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool ReferenceEquals(object objA, object objB) => Object.ReferenceEquals(objA, objB);
        #region Default
        /// <summary>
        /// Each default is built once and passed through ToReadOnlyCopy. The float and double
        /// defaults add the RoundTrip style, which OperationInfoDouble.TryRoundTrip reads through
        /// format.Style.
        /// </summary>
        static NumberFormats()
        {
            __default_int = Integer(-1, TextAlignment.Right).ToReadOnlyCopy();
            __default_long = Hex(8, TextAlignment.Right).ToReadOnlyCopy();
            __default_float = Real(2, -1, TextAlignment.Right, "").SetStyle(s => s | ExtendedNumberStyles.RoundTrip).ToReadOnlyCopy();
            __default_double = Exponent(2, -1, TextAlignment.Center, "Na").SetStyle(s => s | ExtendedNumberStyles.RoundTrip).ToReadOnlyCopy();
            __default_read_any = new NumberFormat(null, ExtendedNumberStyles.Any, -1, true, null, null, null);
        }
        public static NumberFormat DefaultInt => __default_int;
        static readonly NumberFormat __default_int;
        public static NumberFormat DefaultLong => __default_long;
        static readonly NumberFormat __default_long;
        public static NumberFormat DefaultFloat => __default_float;
        static readonly NumberFormat __default_float;
        public static NumberFormat DefaultDouble => __default_double;
        static readonly NumberFormat __default_double;
        public static NumberFormat DefaultReadAny => __default_read_any;
        static readonly NumberFormat __default_read_any;
        #endregion
        #region FromText
        /// <summary>
        /// A null format becomes "G", and an empty one keeps style None. Otherwise the first
        /// character picks the style, and the rest sets the digit count if it parses as an int.
        /// "F3" gives 3 digits, while "Nabc" leaves -1, which is set as 0.
        /// NumberFormatInfo.GetInstance takes the culture from formatProvider and falls back to the
        /// current culture for null.
        /// </summary>
        public static NumberFormatEditable FromText(String format, IFormatProvider formatProvider, int length = -1, TextAlignment align = TextAlignment.Right)
        {
            format = format ?? "G";
            ExtendedNumberStyles style = ExtendedNumberStyles.None;
            int digits = -1;
            if (0 < format.Length)
            {
                style = format[0].ToFormatStyle();
                format = format.Substring(1);
                if (int.TryParse(format, out int n)) { digits = n; }
            }
            var result = new NumberFormatEditable(NumberFormatInfo.GetInstance(formatProvider), style.Alignment(align), length);
            result.EditableFormat.SetDigits(digits.LimitMin(0));
            result.EditableFormat.NaNSymbol = "-";
            return result;
        }
        #endregion
        #region Number Format
        public static NumberFormatEditable Integer(int length = -1, TextAlignment align = TextAlignment.Right)
        {
            var result = new NumberFormatEditable(null, ExtendedNumberStyles.Integer.Alignment(align), length);
            result.EditableFormat.SetDigits(0);
            result.EditableFormat.NaNSymbol = "-";
            result.SetSymbols("0", "1");
            return result;
        }
        public static NumberFormatEditable Hex(int length = 8, TextAlignment align = TextAlignment.Right)
        {
            var result = new NumberFormatEditable(null, ExtendedNumberStyles.HexNumber.Alignment(align), length);
            result.EditableFormat.SetDigits(0);
            result.EditableFormat.NaNSymbol = "-";
            return result;
        }
        /// <summary>
        /// A null nan becomes an empty NaN text.
        /// </summary>
        public static NumberFormatEditable Real(int digits = 0, int length = -1, TextAlignment align = TextAlignment.Right, String nan = "")
        {
            var result = new NumberFormatEditable(null, ExtendedNumberStyles.Float.Alignment(align), length);
            result.EditableFormat.SetDigits(digits.LimitMin(0));
            result.EditableFormat.NaNSymbol = nan ?? "";
            return result;
        }
        public static NumberFormatEditable Exponent(int digits = 0, int length = -1, TextAlignment align = TextAlignment.Center, String nan = "Na")
        {
            var result = new NumberFormatEditable(null, ExtendedNumberStyles.Exponent.Alignment(align), length);
            result.EditableFormat.SetDigits(digits.LimitMin(0));
            result.EditableFormat.NaNSymbol = nan ?? "";
            return result;
        }
        /// <summary>
        /// Builds the pattern in steps. It starts with decimal digits, or an optional 0x with hex
        /// digits. Then come optional groups of three digits after commas, an optional fraction, an
        /// exponent that must carry a sign, an optional leading backslash and an optional %. With
        /// thousands and decimal point allowed, "x 1,234.5 y 7" yields "1,234.5" and "7". Signs are
        /// never captured, so "-3" yields "3". "1e5" yields "1" and "5" because the exponent needs
        /// + or -.
        /// </summary>
        public static String[] GetNumberTexts(String text, ExtendedNumberStyles style)
        {
            String format = @"[0-9]+";
            if (style.AllowHexPrefix()) { format = @"(0x|)[0-9a-fA-F]+"; }
            if (style.AllowThousands()) { format += @"(\,[0-9]{3})*"; }
            if (style.AllowDecimalPoint()) { format += @"(\.[0-9]*|)"; }
            if (style.AllowExponent()) { format += @"((e|E)(\+|\-)[0-9]+|)"; }
            if (style.AllowCurrencySymbol()) { format = @"(\\|)" + format; }
            if (style.AllowPercentSymbol()) { format += @"(\%|)"; }
            return format.Regex(RegexOptions.Compiled).Matches(text).Cast<Match>().Select(m => m.Value).ToArray();
        }
        #endregion
    }
}
