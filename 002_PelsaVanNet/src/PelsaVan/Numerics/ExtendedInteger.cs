using System;
using System.Numerics;
using System.Text;

using PelsaVan.Text;

namespace PelsaVan.Numerics
{
    /// <summary>
    /// 整数(<see cref="BigInteger"/>)と、10 進数以外の表記(2 進数、8 進数、16 進数、文字ワード)の文字列を相互に変換します。
    /// </summary>
    /// <remarks>
    /// <para>解析する文字列は符号・桁区切り・空白を取り除いた絶対値の部分で、結果は 0 以上の値です。</para>
    /// <para>文字列化では、負の値は絶対値の表記の前に "-" を付けます。</para>
    /// <para>文字ワード(<see cref="ExtendedNumberStyles.CharWordSpecifier"/>)は 16 進数 4 桁(16 ビット)ごとに 2 文字(1 文字 8 ビット、コード 0x00-0xFF)で、
    /// 文字ワード 5(<see cref="ExtendedNumberStyles.CharWordSpecifier5"/>)は 16 進数 5 桁(20 ビット)ごとに 3 文字(6 ビット・7 ビット・7 ビット、1 バイトの UTF-8 文字であるコード 0x00-0x7F)で表します。
    /// いずれも上位の桁から並べ、解析では文字数が区切りに満たない先頭を文字コード 0 で補います。
    /// 空白・桁区切り(",", ".")・符号("+", "-")のコードは、解析の前に取り除かれないよう 0x100 を足した文字で表します。</para>
    /// </remarks>
    public static class ExtendedInteger
    {
        #region Parse

        /// <summary>
        /// 2 進数の文字列を整数に変換します。
        /// </summary>
        /// <param name="s">0 と 1 からなる文字列を指定します。</param>
        /// <param name="format">解析する書式を指定します。</param>
        /// <param name="result">変換できた場合は値、それ以外の場合は 0 が返ります。</param>
        /// <returns>変換できた場合は<see langword="true"/>を返します。</returns>
        public static bool TryParseBit(string s, NumberFormat format, out BigInteger result)
        {
            return TryParseDigits(s, 2, out result);
        }

        /// <summary>
        /// 8 進数の文字列を整数に変換します。
        /// </summary>
        /// <param name="s">0 から 7 の数字からなる文字列を指定します。</param>
        /// <param name="format">解析する書式を指定します。</param>
        /// <param name="result">変換できた場合は値、それ以外の場合は 0 が返ります。</param>
        /// <returns>変換できた場合は<see langword="true"/>を返します。</returns>
        public static bool TryParseOct(string s, NumberFormat format, out BigInteger result)
        {
            return TryParseDigits(s, 8, out result);
        }

        /// <summary>
        /// 16 進数の文字列を整数に変換します。先頭の "0x" (または "0X")は省略できます。
        /// </summary>
        /// <param name="s">16 進数の文字列を指定します。</param>
        /// <param name="format">解析する書式を指定します。</param>
        /// <param name="result">変換できた場合は値、それ以外の場合は 0 が返ります。</param>
        /// <returns>変換できた場合は<see langword="true"/>を返します。</returns>
        public static bool TryParseHex(string s, NumberFormat format, out BigInteger result)
        {
            // Only the prefix is removed, so a bare "0x" leaves an empty string and parsing fails.
            if (s != null && (s.StartsWith("0x") || s.StartsWith("0X"))) s = s.Substring(2);
            return TryParseDigits(s, 16, out result);
        }

        /// <summary>
        /// 文字ワード(16 進数 4 桁ごとに 2 文字)の文字列を整数に変換します。
        /// </summary>
        /// <param name="s">文字コード 0x00-0xFF の文字からなる文字列を指定します。</param>
        /// <param name="format">解析する書式を指定します。</param>
        /// <param name="result">変換できた場合は値、それ以外の場合は 0 が返ります。</param>
        /// <returns>変換できた場合は<see langword="true"/>を返します。</returns>
        public static bool TryParseWord(string s, NumberFormat format, out BigInteger result)
        {
            return TryParseCharWord(s, __word_bits, out result);
        }

        /// <summary>
        /// 文字ワード 5(16 進数 5 桁ごとに 3 文字)の文字列を整数に変換します。
        /// </summary>
        /// <param name="s">1 バイトの UTF-8 文字(文字コード 0x00-0x7F)からなる文字列を指定します。</param>
        /// <param name="format">解析する書式を指定します。</param>
        /// <param name="result">変換できた場合は値、それ以外の場合は 0 が返ります。</param>
        /// <returns>変換できた場合は<see langword="true"/>を返します。</returns>
        public static bool TryParseWord5(string s, NumberFormat format, out BigInteger result)
        {
            return TryParseCharWord(s, __word5_bits, out result);
        }

        #endregion

        #region ToString

        /// <summary>
        /// 整数を 2 進数の文字列に変換します。
        /// </summary>
        /// <param name="value">変換する値を指定します。</param>
        /// <param name="format">出力書式を指定します。<see cref="NumberFormat.Length"/>が正の場合は、その幅まで先頭を 0 で埋めます。</param>
        /// <returns>2 進数の文字列を返します。</returns>
        public static string ToBitString(BigInteger value, NumberFormat format)
        {
            var sign = value.Sign < 0 ? "-" : "";
            var digits = ToDigits(BigInteger.Abs(value), 2);
            // The width counts the sign, so Length 8 with -5 gives "-0000101". A width at or below
            // the digit count pads nothing.
            if (format.Length > 0) digits = digits.PadLeft(format.Length - sign.Length, '0');
            return sign + digits;
        }

        /// <summary>
        /// 整数を 8 進数の文字列に変換します。
        /// </summary>
        /// <param name="value">変換する値を指定します。</param>
        /// <returns>8 進数の文字列を返します。</returns>
        public static string ToOctString(BigInteger value)
        {
            return (value.Sign < 0 ? "-" : "") + ToDigits(BigInteger.Abs(value), 8);
        }

        /// <summary>
        /// 整数を 16 進数の文字列(大文字)に変換します。
        /// </summary>
        /// <param name="value">変換する値を指定します。</param>
        /// <param name="prefix">数字の前に付ける文字列("0x" など)を指定します。</param>
        /// <returns>16 進数の文字列を返します。</returns>
        public static string ToHexString(BigInteger value, string prefix)
        {
            return (value.Sign < 0 ? "-" : "") + prefix + ToDigits(BigInteger.Abs(value), 16);
        }

        /// <summary>
        /// 整数を文字ワード(16 進数 4 桁ごとに 2 文字)の文字列に変換します。
        /// </summary>
        /// <param name="value">変換する値を指定します。</param>
        /// <returns>文字ワードの文字列を返します。</returns>
        public static string ToWordString(BigInteger value)
        {
            return ToCharWord(value, __word_bits);
        }

        /// <summary>
        /// 整数を文字ワード 5(16 進数 5 桁ごとに 3 文字)の文字列に変換します。
        /// </summary>
        /// <param name="value">変換する値を指定します。</param>
        /// <returns>文字ワード 5 の文字列を返します。</returns>
        public static string ToWord5String(BigInteger value)
        {
            return ToCharWord(value, __word5_bits);
        }

        #endregion

        #region Core

        private const string __digits = "0123456789ABCDEF";

        /// <summary>文字ワードの 1 区切り(16 ビット)の各文字のビット数(上位から)。</summary>
        private static readonly int[] __word_bits = { 8, 8 };

        /// <summary>文字ワード 5 の 1 区切り(20 ビット)の各文字のビット数(上位から)。</summary>
        private static readonly int[] __word5_bits = { 6, 7, 7 };

        private static bool TryParseDigits(string s, int radix, out BigInteger result)
        {
            result = BigInteger.Zero;
            if (string.IsNullOrEmpty(s)) return false;
            var value = BigInteger.Zero;
            foreach (var c in s)
            {
                // Upper-casing lets lowercase hex digits match the table. The index is the digit's
                // value.
                var digit = __digits.IndexOf(char.ToUpperInvariant(c));
                // A digit that exists in the table but not in the radix, such as '8' when parsing
                // octal, fails. A null or empty string also returns false, leaving result at 0.
                if (digit < 0 || digit >= radix) return false;
                value = value * radix + digit;
            }
            result = value;
            return true;
        }

        private static string ToDigits(BigInteger value, int radix)
        {
            // The loop below would produce nothing for zero.
            if (value.IsZero) return "0";
            var text = new StringBuilder();
            while (!value.IsZero)
            {
                BigInteger remainder;
                value = BigInteger.DivRem(value, radix, out remainder);
                // DivRem yields the least significant digit first, so each digit is inserted at
                // the front.
                text.Insert(0, __digits[(int)remainder]);
            }
            return text.ToString();
        }

        private static bool TryParseCharWord(string s, int[] charBits, out BigInteger result)
        {
            result = BigInteger.Zero;
            if (string.IsNullOrEmpty(s)) return false;
            var count = charBits.Length;
            // Left-pads with code-0 characters up to a whole number of groups; leading zeros leave
            // the value unchanged. With 3 chars per group and length 4, (3 - 1) % 3 = 2 are added;
            // with length 3, (3 - 0) % 3 = 0.
            s = new string('\0', (count - s.Length % count) % count) + s;
            var value = BigInteger.Zero;
            for (int i = 0; i < s.Length; i++)
            {
                var bits = charBits[i % count];
                var code = FromWordChar(s[i]);
                // Each position has its own width, so in word 5 the first char of a group must be
                // below 64 and the others below 128. Rejected characters have code -1 and fail
                // here too.
                if (code < 0 || code >= (1 << bits)) return false;
                value = (value << bits) | code;
            }
            result = value;
            return true;
        }

        private static string ToCharWord(BigInteger value, int[] charBits)
        {
            var sign = value.Sign < 0 ? "-" : "";
            value = BigInteger.Abs(value);
            var groupBits = 0;
            foreach (var bits in charBits) groupBits += bits;
            var groupMask = (BigInteger.One << groupBits) - 1;
            var text = new StringBuilder();
            // The do-while emits at least one full group, so zero becomes all code-0 characters
            // rather than an empty string. Leading zero characters are kept, and parsing accepts
            // them.
            do
            {
                // The cast cannot overflow because a group is at most 20 bits.
                var group = (int)(value & groupMask);
                var chars = new char[charBits.Length];
                for (int i = charBits.Length - 1; i >= 0; i--)
                {
                    // Fills from the last char, which holds the lowest bits, toward the first.
                    // Example for word 5: group 0xABCDE gives 0x5E, then 0x79, then 0x2A, so the
                    // output is "*y^".
                    chars[i] = ToWordChar(group & ((1 << charBits[i]) - 1));
                    group >>= charBits[i];
                }
                text.Insert(0, chars);
                // The value is non-negative after Abs, so shifting always reaches zero and the
                // loop ends.
                value >>= groupBits;
            }
            while (!value.IsZero);
            return sign + text.ToString();
        }

        /// <summary>
        /// 解析の前に取り除かれる文字(空白・桁区切り・符号)かどうかを判別します。
        /// </summary>
        private static bool IsStripped(int code)
        {
            return char.IsWhiteSpace((char)code) || code == ',' || code == '.' || code == '+' || code == '-';
        }

        /// <summary>
        /// 文字コードを文字ワードの文字にします。解析の前に取り除かれる文字のコードは 0x100 を足した文字で表します。
        /// </summary>
        private static char ToWordChar(int code)
        {
            return (char)(IsStripped(code) ? 0x100 + code : code);
        }

        /// <summary>
        /// 文字ワードの文字を文字コードにします。文字ワードに現れない文字は -1 を返します。
        /// </summary>
        private static int FromWordChar(char c)
        {
            // Above 0xFF only the shifted forms of stripped codes are accepted, and they map back
            // to their code.
            if (c >= 0x100) return IsStripped(c - 0x100) ? c - 0x100 : -1;
            // A plain stripped character is rejected, because its code is only ever written in the
            // shifted form.
            return IsStripped(c) ? -1 : c;
        }

        #endregion
    }
}
