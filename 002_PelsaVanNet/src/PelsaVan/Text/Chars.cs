/*
 * Shared text constants and pooled string building. Chars gathers newline, bracket, number and
 * file-path patterns and separators, and rewrites a path so disallowed characters become a
 * replacement string. RegexFactory holds a pattern and options as an equatable value and builds a
 * Regex only when asked. StaticStringBuilder keeps one spare StringBuilder per thread: Take and
 * ToBuilder hand it out cleared, and ReturnString or Return put a builder back. A builder must not
 * be used after it is returned, and ToFileSystemValidChars follows this take-then-return cycle.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PelsaVan.Text
{
    using StringsReadOnly = ReadOnlyCollection<string>;
    using CharsReadOnly = ReadOnlyCollection<char>;

    /// <summary>
    /// Common char asset.
    /// </summary>
    public static class Chars
    {
        /// <summary>
        /// "\r\n"
        /// </summary>
        public const string NewLine = "\r\n";

        /// <summary>
        /// Optional carriage returns, then a line feed, so \n, \r\n and \r\r\n each match as one
        /// break. A lone \r does not match.
        /// </summary>
        public const string RegexNewLine = "\r*\n";
        /// <summary>
        /// The lazy .+? makes each alternative stop at the first closing bracket of its kind, so in
        /// (a(b)c) the match ends at the inner closer. An empty pair such as () does not match.
        /// </summary>
        public const string RegexParenthesisBlock = @"\(.+?\)|\[.+?\]|\{.+?\}|\<.+?\>";

        /// <summary>
        /// Optional sign, digits, an optional fraction that may have no digits after the point, and
        /// an optional exponent, so "3." and "-2e5" both match.
        /// </summary>
        public const string RegexReal = @"(\+|\-|)[0-9]+(\.[0-9]*|)([Ee](\-|\+|)[0-9]+|)";
        /// <summary>
        /// Hex digits are accepted with or without 0x, so "ff" matches as well as "0x1F".
        /// </summary>
        public const string RegexInteger = @"(\+|\-|)(0x|)[0-9a-fA-F]+";
        public const string FilePathDirectorySeparatorRegex = @"[\\/]+";
        public const string FilePathDirectorySeparator2 = "/";
        public const string FilePathDirectorySeparator = @"\";
        public const string FilePathExtensionSeparator = ".";
        public const string FilePathDrive = @":";

        // 限當搜尋辭，使 '?' or '*' 發揮簡單應用。
        public const string FilePathWildCard = "*";
        public const string FilePathCurrentDirectory = ".";
        public const string FilePathParentDirectory = "..";
        public const string FileKindSeparator = "|";
        public const string FileKindExtensionSeparator = ";";

        public static readonly StringsReadOnly LineSeparators = new StringsReadOnly(new[] { "\r\n", "\r", "\n" });
        /// <summary>
        /// Spaces lists the line separators as well as space and tab.
        /// </summary>
        public static readonly StringsReadOnly Spaces = new StringsReadOnly(new[] { " ", "\t" ,"\r\n", "\r", "\n"});
        public static readonly StringsReadOnly ValueCatchers = new StringsReadOnly(new[] { "\"", "'" });

        public static readonly StringsReadOnly FilePathDirectorySeparators = new string[] { @"\", "/" }.ToReadOnlyCollection();
        /// <summary>
        /// Built from FilePathDirectorySeparators, so the char list follows the string list.
        /// </summary>
        public static readonly CharsReadOnly FilePathDirectorySeparatorChars = FilePathDirectorySeparators.ToSingleString().ToCharArray().ToReadOnlyCollection();

        /// <summary>
        /// Invalid characters on file path for Windows, 
        /// <para>when you use this value, 
        /// it maybe the case that you wouldn't exclude Directory-Separator(s) and Drive-Char.</para>
        /// </summary>
        public static readonly CharsReadOnly FilePathInvalidChars = new[] { '?', '"', '<', '>', '|','\t' /*+Control Chars*/ }.ToReadOnlyCollection();
        /// <summary>
        /// The two characters that delimit file-kind filter text: '|' between kinds and ';' between
        /// extensions.
        /// </summary>
        public static readonly CharsReadOnly FileKindInvalidChars = ("|" + FileKindExtensionSeparator).ToCharArray().ToReadOnlyCollection();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(Object objA, Object objB) { return object.Equals(objA, objB); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(Object objA, Object objB) { return object.ReferenceEquals(objA, objB); }

        /// <summary>
        /// 將檔案路徑中的無效字元（含控制字元）以 <paramref name="replacement"/> 取代。
        /// </summary>
        /// <param name="fileSystemPath"></param>
        /// <param name="any">是否保留 '*'</param>
        /// <param name="drive">是否保留 ':'</param>
        /// <param name="dir">是否保留目錄分隔字元</param>
        /// <param name="replacement"></param>
        /// <returns></returns>
        public static string ToFileSystemValidChars(string fileSystemPath, bool any = false, bool drive = false, bool dir = true, string replacement = "")
        {
            // Every rejected character is first turned into '?', which is itself in
            // FilePathInvalidChars. Then all '?' are replaced in one pass, so a '?' already in the
            // path is replaced too. With defaults, "a:b*c" becomes "a?b?c" and then "abc". With
            // replacement "_" it becomes "a_b_c".
            StringBuilder builder = StaticStringBuilder.Take();
            builder.Append(fileSystemPath);

            for (int i = 0; i < fileSystemPath.Length; i++)
            {
                // StringBuilder.Replace changes the builder in place, so the result need not be
                // assigned here.
                if (char.IsControl(fileSystemPath[i]))
                    builder.Replace(fileSystemPath[i], '?');
            }//end loop

            foreach (char c in FilePathInvalidChars)
                builder = builder.Replace(c, '?');

            if (!any)
                builder = builder.Replace(FilePathWildCard[0], '?');

            if (!drive)
                builder = builder.Replace(FilePathDrive[0], '?');

            // Separators are kept by default. With dir false, both backslash and slash are
            // replaced.
            if (!dir)
            {
                foreach (string separator in FilePathDirectorySeparators)
                    builder = builder.Replace(separator[0], '?');
            }//end if

            // A null replacement counts as empty, so rejected characters are removed. ReturnString
            // also puts the builder back in the pool.
            return builder.Replace("?", replacement ?? "").ReturnString();
        }//eof method
    }//eof class

    /// <summary>
    /// Equality and hash use both pattern and options, so equal factories can serve as one
    /// dictionary key. default(RegexFactory) has a null pattern, which GetHashCode counts as 0.
    /// </summary>
    internal struct RegexFactory:IEquatable<RegexFactory>
    {
        string _pattern;
        RegexOptions _options;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(Object objA, Object objB) { return object.Equals(objA, objB); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(Object objA, Object objB) { return object.ReferenceEquals(objA, objB); }

        /// <summary>
        /// </summary>
        /// <param name="pattern">可含有效規則</param>
        /// <param name="options"></param>
        public RegexFactory(string pattern, RegexOptions options)
        {
            Checker.ArgumentNotNull(pattern);
            _pattern = pattern;
            _options = options;
        }//eof constructor
        public string Pattern { get { return _pattern; } }
        public RegexOptions Options { get { return _options; } }

        public bool Equals(RegexFactory other)
        {
            return _options == other._options && _pattern == other._pattern;
        }//eof method

        public override bool Equals(object obj)
        {
            return obj is RegexFactory && this.Equals((RegexFactory)obj);
        }//eof method

        public override int GetHashCode()
        {
            return (_pattern == null ? 0 : _pattern.GetHashCode()) ^ _options.GetHashCode();
        }//eof method

        public override string ToString()
        {
            return _pattern;
        }//eof method

        public Regex MakeRegex()
        {
            return new Regex(_pattern, _options);
        }//eof method

        /// <summary>
        /// 【單】不是真的轉型，而是轉換成 <see cref="System.Text.RegularExpressions.Regex"/> （顯示）
        /// </summary>
        public static explicit operator Regex(RegexFactory value)
        {
            return value.MakeRegex();
        }//eof method
        /// <summary>
        /// 【單】隱式轉型
        /// </summary>
        public static implicit operator RegexFactory(Regex value)
        {
            // Regex.ToString gives the pattern text, so converting back and forth keeps both
            // pattern and options. A null Regex gives default(RegexFactory).
            return value != null ? new RegexFactory(value.ToString(), value.Options) : default(RegexFactory);
        }//eof method
    }//eof struct

    public static class StaticStringBuilder
    {
        /// <summary>
        /// ThreadStatic gives each thread its own spare slot. The lock on the shared key object is
        /// still taken around every read and write of it.
        /// </summary>
        [ThreadStatic]
        static StringBuilder __builder = null;
        static readonly object __lock_key = new object();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(Object objA, Object objB) { return object.Equals(objA, objB); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(Object objA, Object objB) { return object.ReferenceEquals(objA, objB); }

        /// <summary>
        /// 大量退、取字串用
        /// </summary>
        /// <returns></returns>
        public static StringBuilder Take()
        {
            lock (__lock_key)
            {
                // The cached builder is cleared and the slot emptied before it is handed out, so
                // two Takes never share a builder. If the slot is empty, a new builder is made.
                if (__builder != null)
                {
                    __builder.Clear();
                    StringBuilder builder = __builder;
                    __builder = null;
                    return builder;
                }//end if
            }//end lock
            return new StringBuilder();
        }//eof method

        /// <summary>
        /// 大量退、取字串用
        /// </summary>
        /// <returns></returns>
        public static StringBuilder Take(int length)
        {
            // A length of zero or less falls back to Take without a capacity hint.
            if (length <= 0)
                return Take();

            lock (__lock_key)
            {
                if (__builder != null)
                {
                    __builder.Clear();
                    StringBuilder builder = __builder;
                    __builder = null;
                    builder.EnsureCapacity(length);
                    return builder;
                }//end if
            }//end lock
            return new StringBuilder(length);
        }//eof method

        /// <summary>
        /// 大量退、取字串用
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static StringBuilder ToBuilder(this string s)
        {
            // Same hand-out as Take, followed by appending s. If the slot is empty, a new builder
            // is made from s.
            lock (__lock_key)
            {
                if (__builder != null)
                {
                    __builder.Clear();
                    StringBuilder builder = __builder;
                    __builder = null;
                    builder.Append(s);
                    return builder;
                }//end if
            }//end lock
            return new StringBuilder(s);
        }//eof method

        /// <summary>
        /// Builder 所表示的字串，在 Clear 前先回傳出字串。
        /// Builder 將被清理，而非回收 (引用被回收、但物件實體存留)。
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static string ClearString(this StringBuilder builder)
        {
            // Leaves the builder with the caller instead of returning it to the pool.
            string ret = builder.ToString();
            builder.Clear();

            return ret;
        }//eof method

        /// <summary>
        /// 大量退、取字串用
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static string ReturnString(this StringBuilder builder)
        {
            // Puts the builder in the slot, replacing any builder already there, then returns its
            // text. The caller must stop using it, since the next Take clears it. A null builder
            // gives an empty string.
            if (builder != null)
                lock (__lock_key)
                {
                    __builder = builder;
                    return builder.ToString();
                }//ean lock
            else
                return "";
        }//eof method

        /// <summary>
        /// 大量退、取字串用
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public static string ReturnString(this System.IO.StringWriter writer)
        {
            // Returns the writer's underlying builder to the pool, so the writer must not be
            // written to afterwards.
            return writer.GetStringBuilder().ReturnString();
        }//eof method

        /// <summary>
        /// 大量退、取字串用
        /// </summary>
        /// <param name="builder"></param>
        public static void Return(this StringBuilder builder)
        {
            // Returns the builder to the pool without producing its text. Any builder already in
            // the slot is replaced.
            if (builder != null)
                lock (__lock_key)
                    __builder = builder;
        }//eof method

        /// <summary>
        /// The writer writes into this same builder, so the builder's text grows as the writer is
        /// used.
        /// </summary>
        public static System.IO.StringWriter ToWriter(this StringBuilder builder)
        {
            return new System.IO.StringWriter(builder);
        }//eof method

        /// <summary>
        /// PelsaVan extension
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static StringBuilder Append(this StringBuilder builder, string value, bool line)
        {
            // When line is true this uses AppendLine, which ends with Environment.NewLine rather
            // than Chars.NewLine.
            StringBuilder ret = line ? builder.AppendLine(value) : builder.Append(value);
            return ret;
        }//eof method
    }//eof class
}//PelsaVan.Text
