/* Name spaces ****************************************************************/
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/* Name spaces Alias *********************************************************/
using SR = System.Text.RegularExpressions;

using PelsaVan.ComponentModel;
using PelsaVan.Text;

namespace PelsaVan {
	public static partial class StringExtensions {
		/// <summary>
		/// Encoding used only by GetWidth to count bytes per character. It is set once in the
		/// static constructor: Shift_JIS when the runtime can supply it, otherwise UTF-8.
		/// </summary>
		private static readonly Encoding __encoding;
		/// <summary>
		/// Cache of built Regex objects, keyed by RegexFactory (pattern plus options) and shared by
		/// every thread, because the field is static. Access goes through the lock in Regex(string,
		/// RegexOptions). Nothing in these members removes entries, so each distinct
		/// pattern/options pair stays cached.
		/// </summary>
		private static readonly Dictionary<RegexFactory, SR::Regex> __regex_list;

		static StringExtensions() {
			__regex_list = new Dictionary<RegexFactory, SR::Regex>();
			try {
				// GetEncoding throws when the runtime has no Shift_JIS code page registered. The
				// catch below turns that failure into a fallback instead of a type-initialization
				// error.
				__encoding = Encoding.GetEncoding("SHIFT_JIS");
			} catch (Exception) {
				// Under UTF-8 most non-ASCII characters take 2 to 4 bytes, so GetWidth's
				// per-character limit of 2 decides their width.
				__encoding = Encoding.UTF8;
			}
		}

		/// <summary>文字の幅を数える [Widthについては2, その他は1]</summary>
		public static int GetWidth(this string text) {
			// Each char is encoded on its own and its byte count goes through LimitMax(2) before
			// summing. Under Shift_JIS, "aあ" gives 1 + 2 = 3. An empty string sums to 0.
			return text.Select(c => __encoding.GetByteCount(c.ToString()).LimitMax(2)).Sum();
		}

		/// <summary>
		/// Swaps every character listed in replaceChars for after, one pass per listed character. A
		/// character listed twice is simply replaced again.
		/// </summary>
		public static string Replace(this string text, IEnumerable<char> replaceChars, char after = ' ') {
			Checker.NotNull(text, 1, null);
			// A null character set is not an error; the input comes back unchanged.
			if (replaceChars == null) return text;

			// ToBuilder and ReturnString are used as a pair: the builder obtained here is the one
			// handed to ReturnString, which produces the result string.
			var builder = StaticStringBuilder.ToBuilder(text);
			foreach (var c in replaceChars) {
				builder.Replace(c, after);
			}
			return StaticStringBuilder.ReturnString(builder);
		}

		/// <summary>('RegexOptions.Compiled' 付きで)正規表現オブジェクトを作成する。</summary>
		/// <param name="pattern">正規表現パターン</param>
		/// <param name="options">正規表現オプション</param>
		/// <returns>正規表現オブジェクト</returns>
		/// <exception cref="ArgumentException"><paramref name="pattern" /> は正規表現として無効です。</exception>
		public static SR::Regex Regex(this string pattern, RegexOptions options = RegexOptions.Compiled) {
			Checker.ArgumentNotNull(pattern, 1, null);
			// Compiled is always OR-ed in, so Regex(p, None) and Regex(p, Compiled) build the same
			// key and share one cache entry.
			var regex_factory = new RegexFactory(pattern, options | RegexOptions.Compiled);
			// Checking and inserting under one lock keeps two threads from both missing and both
			// compiling the same pattern, and keeps concurrent writes out of the Dictionary.
			lock (__regex_list) {
				// A hit needs RegexFactory to compare equal by value through Equals/GetHashCode.
				// Otherwise each fresh key would miss and the cache would only grow.
				if (__regex_list.ContainsKey(regex_factory)) {
					return __regex_list[regex_factory];
				}
				// An invalid pattern throws here before anything is stored, so the next call with
				// the same pattern throws again rather than returning a cached failure.
				var regex = regex_factory.MakeRegex();
				__regex_list[regex_factory] = regex;
				return regex;
			}
		}

		/// <summary>指定された正規表現パターンに一致する文字列を指定された置換文字列に置換する。</summary>
		/// <param name="pattern">正規表現パターン</param>
		/// <param name="replacement">一致した時に置き換えられる置き換え文字列。</param>
		/// <param name="options">正規表現オプション</param>
		/// <exception cref="T:System.ArgumentException">パターンまたは置換文字列がnullでした。</exception>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="options" />に無効な値が含まれている場合。</exception>
		public static string ReplaceByRegexWithoutTags(this string text, string pattern, string replacement, RegexOptions options = RegexOptions.None) {
			// Only text is checked here; a null pattern is rejected inside Regex(). The
			// replacement uses .NET substitution syntax ($1, ${name}, $$).
			Checker.NotNull(text, 1, null);
			return Regex(pattern, options).Replace(text, replacement);
		}

		/// <summary>指定された入力文字列中で、<see cref="Regex(string, RegexOptions)" /> で得られる RegeXオブジェクトを使用して、
		/// 正規表現パターンに一致するすべての文字列を置換する。</summary>
		/// <param name="pattern">正規表現パターン</param>
		/// <param name="evaluator">一致文字列を置換するカスタム メソッド。</param>
		/// <param name="options">正規表現オプション</param>
		/// <exception cref="T:System.ArgumentException">パターンまたは置換文字列がnullでした。</exception>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="options" />に無効な値が含まれている場合。</exception>
		public static string ReplaceByRegex(this string text, string pattern, MatchEvaluator evaluator,
				RegexOptions options = RegexOptions.None) {
			Checker.NotNull(text, 1, null);
			// The evaluator runs once per match, left to right, and its return value replaces that
			// match.
			return Regex(pattern, options).Replace(text, evaluator);
		}

		/// <summary>指定された入力文字列中で、<see cref="Regex(string, RegexOptions)" /> で得られる RegeXオブジェクトを使用して、
		/// 正規表現パターンに一致するすべての文字列を置換する。
		/// 置換操作が検査する入力文字列の先頭からの試行回数を指定する。</summary>
		/// <param name="pattern">正規表現パターン</param>
		/// <param name="evaluator">一致文字列を置換するカスタム メソッド。</param>
		/// <param name="options">正規表現オプション</param>
		/// <param name="count">置換操作が検査する入力文字列の先頭からの試行回数。</param>
		/// <exception cref="T:System.ArgumentException">パターンまたは置換文字列がnullでした。</exception>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="options" />に無効な値が含まれている場合。</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><para><paramref name="count" />は0以上でなければならない。</para></exception>
		public static string ReplaceByRegex(this string text, string pattern, MatchEvaluator evaluator, RegexOptions options, int count) {
			Checker.NotNull(text, 1, null);
			// Regex.Replace with a count stops after that many replacements; -1 means all.
			return Regex(pattern, options).Replace(text, evaluator, count);
		}

		/// <summary>指定された入力文字列中で、<see cref="Regex(string, RegexOptions)" /> で得られる RegeXオブジェクトを使用して、
		/// 正規表現パターンに一致するすべての文字列を置換する。
		/// 開始位置にインデックス番号を指定する。</summary>
		/// <param name="pattern">正規表現パターン</param>
		/// <param name="evaluator">一致文字列を置換するカスタム メソッド。</param>
		/// <param name="options">正規表現オプション</param>
		/// <param name="count">置換操作が検査する入力文字列の先頭からの試行回数。</param>
		/// <param name="startAt">入力文字列内の検索開始位置。</param>
		/// <exception cref="T:System.ArgumentException">パターンまたは置換文字列がnullでした。</exception>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="options" />に無効な値が含まれている場合。</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><para><paramref name="startAt" />は0未満であってはならない、または<paramref name="startAt" />は入力文字列の長さより大きくなければならない。</para></exception>
		public static string ReplaceByRegex(this string text, string pattern, MatchEvaluator evaluator, RegexOptions options, int count, int startAt) {
			Checker.NotNull(text, 1, null);
			// Both count and startAt go straight to Regex.Replace, which supplies the range checks
			// listed in the summary.
			return Regex(pattern, options).Replace(text, evaluator, count, startAt);
		}

		/// <summary>指定された入力文字列を、<see cref="Regex(string, RegexOptions)" /> で得られる RegeXオブジェクトを使用して、
		/// 正規表現パターンに一致する位置で分割する。</summary>
		/// <param name="pattern">正規表現パターン</param>
		/// <param name="options">正規表現オプション</param>
		/// <returns>分割された文字列の配列を返す。</returns>
		/// <exception cref="T:System.ArgumentNullException">正規表現パターンと入力が null の場合。</exception>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="options" />に無効な値が含まれている場合。</exception>
		public static string[] SplitByRegex(this string text, string pattern, RegexOptions options = RegexOptions.None) {
			Checker.NotNull(text, 1, null);
			// With Regex.Split, text captured by groups in the pattern is also placed into the
			// returned array between the pieces.
			return Regex(pattern, options).Split(text);
		}

		/// <summary>
		/// 指定された入力文字列を、<see cref="Regex(string, RegexOptions)" /> で得られる RegeXオブジェクトを使用して、
		/// 正規表現パターンに一致する位置で分割する。
		/// 分割する場合、指定した回数だけ操作が行われる。</summary>
		/// <param name="pattern">正規表現パターン</param>
		/// <param name="options">正規表現オプション</param>
		/// <param name="count">障害が発生するまでに指定された正規表現より一致する最大回数。
		/// <para>最後に見つかった一致後の文字列はさらに分割されずに保存される。</para>
		/// <para>この回数に達する前に一致が見つからない場合、文字列は最後の一致位置で保存される。</para>
		/// <para>count パラメーターをゼロにした場合、文字列は限界まで分割される。</para></param>
		/// <returns>指定した回数だけ分割された文字列の配列を返す。</returns>
		/// <exception cref="T:System.ArgumentNullException">正規表根パターンと入力が null の場合。</exception>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="options" />に無効な値が含まれている場合。</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><para><paramref name="count" /><para>は 0 以上であること。</para></para></exception>
		public static string[] SplitByRegex(this string text, string pattern, RegexOptions options, int count) {
			Checker.NotNull(text, 1, null);
			// The count limit is applied by Regex.Split itself; no extra checks happen here.
			return Regex(pattern, options).Split(text, count);
		}

		/// <summary>指定された入力文字列を、<see cref="Regex(string, RegexOptions)" /> で得られる RegeXオブジェクトを使用して、
		/// 正規表現パターンに一致する位置で分割する。
		/// 開始位置を指定する。</summary>
		/// <param name="pattern">正規表現パターン</param>
		/// <param name="options">正規表現オプション</param>
		/// <param name="count">障害が発生するまでに指定された正規表現より一致する最大回数。
		/// <para>最後に見つかった一致後の文字列はさらに分割されずに保存される。</para>
		/// <para>この回数に達する前に一致が見つからない場合、文字列は最後の一致位置で保存される。</para>
		/// <para>count パラメーターをゼロにした場合、文字列は限界まで分割される。</para></param>
		/// <param name="startAt">入力文字列内の検索開始位置。</param>
		/// <returns>指定した回数だけ分割された文字列の配列を返す。</returns>
		/// <exception cref="T:System.ArgumentNullException">正規表根パターンと入力が null の場合。</exception>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="options" />に無効な値が含まれている場合。</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><para><paramref name="count" /><para>は 0 以上であること。</para></para><para><paramref name="startAt" />は、0未満であってはならない、または<paramref name="startAt" />は、入力文字列の長さより大きくなければならない。</para></exception>
		public static string[] SplitByRegex(this string text, string pattern, RegexOptions options, int count, int startAt) {
			Checker.NotNull(text, 1, null);
			// startAt only moves where matching begins; the first element still starts at index 0
			// of text.
			return Regex(pattern, options).Split(text, count, startAt);
		}

		/// <summary>指定された入力文字列を、<see cref="Regex(string, RegexOptions)" /> で得られる RegeXオブジェクトを使用して、
		/// 改行されている文字の前で文字列を区切る。</summary>
		/// <returns>分割された文字列の配列を返す。</returns>
		public static string[] SplitToLines(this string text) {
			// \r*\n breaks on each LF together with any CRs right before it. "a\r\nb\nc" gives
			// ["a","b","c"], while a lone \r is not a break. A trailing newline leaves a final
			// empty element: "a\n" gives ["a",""].
			return text.SplitByRegex(@"\r*\n", RegexOptions.None);
		}

		/// <summary>
		/// 入力文字列中にある指定した正規表現に一致するかどうかを示す。
		/// </summary>
		/// <param name="text">検索対象の文字列</param>
		/// <param name="pattern">照合する正規表現パターン</param>
		/// <param name="options">正規表現オプション</param>
		/// <returns><paramref name="pattern" />と指定された入力文字列に一致する場合はTrue、それ以外場合はFalse。</returns>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="options" />に無効な値が含まれている場合。</exception>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="pattern" />または<paramref name="text" />がnull。</exception>
		public static bool ContainsMatch(this string text, string pattern, RegexOptions options = RegexOptions.None) {
			// text is not checked here; a null text reaches IsMatch, which throws
			// ArgumentNullException.
			return Regex(pattern, options).IsMatch(text);
		}

		/// <summary>指定した入力文字列の中で、正規表現を使って検索を行い、指定した開始位置から検索を始め、一致するかどうかを示す値を返す。</summary>
		/// <param name="text">検索対象の文字列</param>
		/// <param name="pattern">照合する正規表現パターン</param>
		/// <param name="options">正規表現オプション</param>
		/// <param name="startAt">検索を始める文字の位置</param>
		/// <returns><paramref name="pattern" />と指定された入力文字列に一致する場合はTrue、それ以外場合はFalse。</returns>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="options" />に無効な値が含まれている場合。</exception>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="pattern" />または<paramref name="text" />がnull。</exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><para><paramref name="startAt" />は0未満であってはならない、または<paramref name="startAt" />は入力文字列の長さより大きくなければならない。</para></exception>
		public static bool ContainsMatch(this string text, string pattern, RegexOptions options, int startAt) {
			// startAt is checked against text's length by IsMatch.
			return Regex(pattern, options).IsMatch(text, startAt);
		}

		/// <summary>指定した正規表現で指定した文字列内での、最初に一致するものを探す。</summary>
		/// <param name="text">検索対象の文字列</param>
		/// <param name="pattern">照合する正規表現パターン</param>
		/// <param name="options">正規表現オプション</param>
		/// <returns>指定された入力文字列中から最初に一致するものを見つけるか、一致するものがない場合は'<see cref="Match.Empty"/>'を返す</returns>
		public static Match MatchOf(this string text, string pattern, RegexOptions options = RegexOptions.None) {
			// On no match the returned Match has Success false, so callers should test Success
			// before reading Index or Value.
			return Regex(pattern, options).Match(text);
		}

		/// <summary>指定した正規表現で指定した文字列内での、最初に一致するものを探す。
		/// 開始位置を指定することができる。</summary>
		/// <param name="text">検索対象の文字列</param>
		/// <param name="pattern">照合する正規表現パターン</param>
		/// <param name="options">正規表現オプション</param>
		/// <param name="startAt">検索を始める文字の位置</param>
		/// <returns>指定された入力文字列中から最初に一致するものを見つけるか、一致するものがない場合は'<see cref="Match.Empty"/>'を返す</returns>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><para><paramref name="startAt" />は0未満であってはならない、または<paramref name="startAt" />は入力文字列の長さより大きくなければならない。</para></exception>
		public static Match MatchOf(this string text, string pattern, RegexOptions options, int startAt) {
			return Regex(pattern, options).Match(text, startAt);
		}

		/// <summary>
		/// Searches only the window given by range, passing its Start and Length to Regex.Match.
		/// </summary>
		public static Match MatchOf(this string text, string pattern, RegexOptions options, IndexRange range) {
			// The range must already lie inside text; callers such as IfExists normalise it
			// through Insearchable first.
			return Regex(pattern, options).Match(text, range.Start, range.Length);
		}

		/// <summary>指定した文字列が完全に 指定した正規表現にマッチするものかどうかを調べる。</summary>
		/// <param name="text">検索対象の文字列</param>
		/// <param name="pattern">照合する正規表現パターン</param>
		/// <param name="options">正規表現オプション</param>
		/// <returns>文字列全体が一致する場合は true</returns>
		public static bool JustMatchTo(this string text, string pattern, RegexOptions options = RegexOptions.None) {
			Checker.NotNull(text, 1, null);
			var match = Regex(pattern, options).Match(text);
			// Only the leftmost match is tested, so alternation order matters. Pattern "a|ab" on
			// "ab" first matches "a" (length 1 ≠ 2), giving false even though "ab" could match the
			// whole string. Equal length also implies the match starts at 0.
			return (match.Success && match.Length == text.Length);
		}

		/// <summary>IEnumerable（文字列）を単一の文字列にする</summary>
		/// <param name="texts">IEnumerable／文字列</param>
		/// <returns>連結された文字列</returns>
		public static string ToSingleString(this IEnumerable<string> texts) {
			// The sequence passes through the parameterless Where() helper before string.Concat
			// joins the elements with no separator.
			return string.Concat(texts.Where());
		}

		/// <summary>IEnumerable（文字列）を単一の文字列にする。区切りの文字列も指定する</summary>
		public static string ToSingleString(this IEnumerable<string> texts, string separator) {
			return string.Join(separator, texts.Where());
		}

		/// <summary>IEnumerable（文字列）を、改行コードで区切りながら単一の文字列にする</summary>
		public static string ToSingleStringLines(this IEnumerable<string> lines) {
			// Elements are joined with "\r\n"; no newline is appended after the last element.
			return string.Join("\r\n", lines.Where());
		}

		/// <summary>長さが指定された、一定の文字から構成される文字列を作る。</summary>
		public static string Repeat(this char character, int length) {
			// The length goes through LimitMin(0) before reaching the string constructor, which
			// throws on a negative count.
			return new string(character, length.LimitMin(0));
		}

		/// <summary>
		/// Cuts the range out of text, shortening it when it runs past the end.
		/// </summary>
		public static string Substring(this string text, IndexRange range) {
			// An invalid range yields an empty string instead of throwing.
			if (!range.IsValid) return "";
			// The length is trimmed to what remains after Start. "hello" with Start 3 and Length
			// 10 becomes Substring(3, min(10, 2)) = "lo".
			return text.Substring(range.Start, Math.Min(range.Length, text.Length - range.Start));
		}

		/// <summary>行数を取得する。</summary>
		public static int CountLine(this string text) {
			// The result is the number of '\n' characters plus one. "a\nb" gives 2, "" gives 1,
			// and "a\n" gives 2, because the empty line after the final LF counts.
			return LineIndex(text, text.Length) + 1;
		}

		/// <summary>指定位置の行番号を返す。</summary>
		public static unsafe int LineIndex(this string text, int index) {
			// Counts the '\n' characters strictly before index, which is the 0-based line number
			// of that position.
			Checker.NotNull(text, 1, null);
			// A negative index returns -1 rather than a line number.
			if (index < 0) return -1;
			if (text.Length == 0) return 0;
			var rt = 0;
			// fixed pins the string so the garbage collector cannot move it while the raw pointer
			// walks its characters.
			fixed (char* pt_top = text) {
				// The end pointer is capped with LimitMax(text.Length), so an index past the end
				// counts every newline.
				var pt_end = pt_top + index.LimitMax(text.Length);
				for (char* now = pt_top; now != pt_end; now++) {
					// A newline belongs to the line it ends. In "ab\ncd", index 2 (the '\n') gives
					// 0 and index 3 ('c') gives 1.
					if (*now == '\n') rt++;
				}
			}
			return rt;
		}

		/// <summary>指定行の行範囲を返す。改行文字を含みません。</summary>
		public static IndexRange RangeOfLine(this string text, int lineIndex) {
			// IndexOfLineStart returns a negative value when the line does not exist; that becomes
			// IndexRange.Invalid.
			int start = IndexOfLineStart(text, lineIndex);
			if (start < 0)
				return IndexRange.Invalid;
			// The line ends at the next LF, or at the end of the text for the last line.
			int end = text.IndexOf('\n', start);
			if (end < 0)
				end = text.Length;
			end--;
			while (end >= 0 && text[end] == '\r') {
				end--;
			}
			return IndexRange.FromStartEnd(start, end, true);
		}

		/// <summary>指定した文字列を、分割した文字列より得られる全文字列を結合した結果に置換する。</summary>
		/// <param name="text">対象文字列</param>
		/// <param name="replacements">置換対象を検知する為のセグメメント</param>
		/// <returns>置換後の文字列</returns>
		public static string Replace(this string text, IEnumerable<KeyValuePair<IndexRange, string>> replacements) {
			// Builds the result by walking the text once and inserting each replacement value in
			// place of its range.
			Checker.NotNull(text, 1, null);
			Checker.ArgumentNotNull(replacements, 1, null);
			// ReplaceCore yields pieces lazily; ToSingleString concatenates them into the final
			// string.
			return text.ReplaceCore(replacements).ToSingleString();
		}

		private static IEnumerable<string> ReplaceCore(this string text, IEnumerable<KeyValuePair<IndexRange, string>> replacements) {
			var writed_index = 0;
			// Replacements are processed in order of Start regardless of input order. writed_index
			// marks how much of the original text has already been emitted.
			foreach (var pair in replacements.OrderBy(pair => pair.Key.Start)) {
				if (writed_index < pair.Key.Start) {
					// Emits the untouched gap before this range, clamping Start to the text
					// length. In "hello world" with [0,5)→"hi" and [6,11)→"all", the gap is
					// Substring(5,1) = " ", giving "hi all".
					yield return text.Substring(writed_index, Math.Min(pair.Key.Start, text.Length) - writed_index);
				}
				yield return pair.Value;
				// The next gap starts after the replaced range. A range that starts before this
				// point gets no gap text before its value.
				writed_index = pair.Key.Next;
			}
			if (writed_index < text.Length) {
				// Copies whatever follows the last replaced range.
				yield return text.Substring(writed_index);
			}
		}


		/// <summary>
		/// Replaces matches of sArgs with edits from eArgs, inside range only. A default range
		/// means the whole text. An empty range after normalisation, or invalid arguments, return
		/// text unchanged.
		/// </summary>
		public static string Replace(this string text, StringSearchArgs sArgs, StringEditArgs eArgs, IndexRange range = default(IndexRange)) {
			Checker.ArgumentNotNull(sArgs, 1, null);
			Checker.ArgumentNotNull(eArgs, 1, null);
			if (text.Insearchable(ref range)) return text;
			if (!sArgs.IsValid || !eArgs.IsValid)
				return text;

			// The edit works on the Limited slice of a StringSource; the result is spliced back
			// over range at the end.
			var source = StringSource.FromOrigin(text).LimitOrigin(range);
			string replaced;
			// In line mode each line is replaced on its own, so no match can span lines. The lines
			// are then rejoined with "\r\n" by ToSingleStringLines.
			if (sArgs.Option.EachLine()) {
				// 行単位
				var lines = source.SpritToLines();
				replaced = lines.Select(line => line.ReplaceCore(sArgs, eArgs)).ToSingleStringLines();
			} else {
				// 全体
				replaced = source.ReplaceCore(sArgs, eArgs);
			}

			// Splices the rewritten slice back between the untouched text before and after range.
			return text.Replace(range, replaced);
		}

		private static string ReplaceCore(this StringEditSource source, StringSearchArgs sArgs, StringEditArgs eArgs) {
			// In regex mode, each match is rewritten by eArgs.Edit, which receives the matching
			// region from SelectInnerInLimited together with the Match itself.
			if (sArgs.Option.UseRegex()) {
				// 正規表現による置換
				var regex = sArgs.Regex;
				return regex.Replace(source.Limited,
					m => eArgs.Edit(source.SelectInnerInLimited(m), m));
			}

			// In plain-text mode the pattern becomes a culture-sensitive IndexOf searcher, and
			// every found range goes through the callback below.
			return source.Limited.ReplaceCore(sArgs.Pattern.ToSearchNextMethod(), rangeInLimited => {
				// With the word option, a hit next to a letter or digit is returned as its
				// original text, which leaves it unchanged.
				if (sArgs.Option.AsWord() && !rangeInLimited.IsWord(source.Limited)) {
					// Wordで検索するとき
					return source.Limited.Substring(rangeInLimited);
				} else {
					return eArgs.Edit(source.SelectInnerInLimited(rangeInLimited), null);
				}
			}, sArgs.Option.Forward());
		}

		// 通常の文字列の置換をする関数の本丸
		private static string ReplaceCore(this string text, SearchNext nextSearcher, Func<IndexRange, string> replacer, bool forward) {
			// Collects every match range over the whole string before any replacement text is
			// produced.
			var founds = text.AllRangeOfCore(nextSearcher, IndexRange.FromLength(text.Length));
			// For backward replacement the ranges are reversed so the replacer is invoked from the
			// last match to the first. The outer Reverse below buffers the whole inner sequence
			// first, which forces that call order.
			if (!forward)
				founds = founds.Reverse();
			var replaces = founds.Select(r => new { Range = r, Text = replacer(r) });
			// Reversing again restores left-to-right order, so the builder below can copy gaps in
			// text order whichever direction the replacer ran.
			if (!forward)
				replaces = replaces.Reverse();
			// Capacity hint of twice the input length.
			var builder = StaticStringBuilder.Take(text.Length * 2);
			// Starts as an empty range at 0, so its Next is 0 and the first gap begins at the
			// start of text.
			var read_range = IndexRange.FromStartEmpty(0);
			foreach (var replace in replaces) {
				// Copies the gap between the previous match's Next and this match's Start. "a-b-c"
				// with "-"→"+" appends "a","+","b","+" and the tail adds "c".
				builder.Append(text.Substring(read_range.Next,
					replace.Range.Start - read_range.Next));
				builder.Append(replace.Text);
				read_range = replace.Range;
			}
			builder.Append(text.Substring(read_range.Next));
			return StaticStringBuilder.ReturnString(builder);
		}

		/// <summary>指定範囲が文字列として切取れるか[数字・日本語も文字列扱い]</summary>
		private static bool IsWord(this IndexRange range, string text) {
			// A range counts as a word unless the character just before Start or the character at
			// End + 1 is a letter or digit; the code treats End + 1 as the first character after
			// the range. In "cat category" the second "cat" fails because 'e' follows it. Kana and
			// kanji pass IsLetterOrDigit, so they count as word characters.
			var is_not_word = ((0 <= range.Start - 1 && range.Start - 1 < text.Length && char.IsLetterOrDigit(text[range.Start - 1])) ||
								(0 <= range.End + 1 && range.End + 1 < text.Length && char.IsLetterOrDigit(text[range.End + 1])));
			return !is_not_word;
		}

		/// <summary>指定文字列中の検索すべき選択範囲を求める。</summary>
		public static IndexRange Range(this StringSearchPlaces place, string text, IndexRange selection = default(IndexRange),
				StringSearchArgs search = null) {
			// Default range is the whole text. The three option groups below are applied in order:
			// where to look, then which match, then line expansion.
			Checker.NotNull(text, 1, null);
			var range = IndexRange.FromLength(text.Length);
			switch (place.SelectingOption()) {
			case StringSearchPlaces.Selection:
				// Selection mode with an empty selection keeps the whole text rather than an empty
				// range.
				if (!selection.IsEmpty) {
					range = selection.In(text);
				}
				break;
			case StringSearchPlaces.BeforeSelection:
				range = selection.Before.In(text);
				break;
			case StringSearchPlaces.AfterSelection:
				range = selection.After(text);
				break;
			}
			// The found options apply only when a search is given. With no match the range becomes
			// IndexRange.Invalid and still goes through the line options.
			if (search != null) {
				switch (place.FoundOption()) {
				case StringSearchPlaces.FirstFound:
					range = text.AllRangeOf(search, range).FirstOrDefault(IndexRange.Invalid);
					break;
				case StringSearchPlaces.LastFound:
					range = text.AllRangeOf(search, range).LastOrDefault(IndexRange.Invalid);
					break;
				}
			}

			switch (place.LinerOption()) {
			case StringSearchPlaces.Lines:
				range = range.ExpandToLines(text);
				break;
			case StringSearchPlaces.SingleLine:
				// SingleLine collapses the range to zero length at its start before expanding, so
				// only the line containing the start is taken.
				range = range.ChangeLength(0).ExpandToLines(text);
				break;
			case StringSearchPlaces.InnerLines:
				range = range.ShrinkToLines(text);
				break;
			}

			return range;
		}


		/// <summary>指定された文字列が空白や列挙できないかどうかを判別する</summary>
		internal static bool Searchable(this IList<string> searchTexts) {
			// Rejects a null or empty list and any null or empty entry, so the multi-string
			// searchers never receive an empty needle.
			if (searchTexts == null || searchTexts.Count == 0)
				return false;
			foreach (var text in searchTexts) {
				if (text == null || text.Length == 0)
					return false;
			}
			return true;
		}

		/// <summary>与えられた (検索対象文字列, 検索範囲) を判別して、使い物にならない場合はtrue</summary>
		private static bool Insearchable(this string text, ref IndexRange range) {
			// A default range stands for the whole text. Because range is passed by ref, callers
			// continue with the normalised range written back here.
			Checker.NotNull(text, 2, null);
			if (range == default(IndexRange)) range = IndexRange.FromLength(text.Length);
			// The range goes through In(text); a true result, meaning the result is empty, tells
			// callers there is nothing to search.
			range = range.In(text);
			return range.IsEmpty;
		}

		/// <summary>検索範囲を後方検索用にする。範囲が未指定なら文字列全体を対象にする。</summary>
		private static IndexRange Backward(this IndexRange range, string text) {
			// A default range becomes the whole text before being turned into its Backward form.
			Checker.NotNull(text, 2, null);
			if (range == default(IndexRange)) range = IndexRange.FromLength(text.Length);
			return range.Backward;
		}

		/// <summary>strの内部を指しているかテストする</summary>
		[Conditional("DEBUG")]
		internal static unsafe void InnerRangeSafe(string text, char* top, char* pointer) {
			// The pointer must fall within [top, top + Length). Because of Conditional("DEBUG"),
			// calls to this method are removed when DEBUG is not defined.
			if (top <= pointer && pointer < top + text.Length)
				return;
			throw new Exception();
		}

		/// <summary>
		/// Compares text against search character by character until search reaches its '\0'
		/// terminator, which pinned .NET strings have after their data. Reaching end first means no
		/// match: text "abc" at offset 1 matches "bc" but not "bcd".
		/// </summary>
		private static unsafe bool RangeOfFastEquals(char* text, char* search, char* end) {
			for (; (*search) != '\0'; search++) {
				if (text == end)
					return false;
				if (*text != *search)
					return false;
				text++;
			}
			return true;
		}

		/// <summary>指定文字列が複数含まれるかどうかをチェックする。</summary>
		public static IndexRange RangeOf(this string text, IList<string> searchTexts, IndexRange range = default(IndexRange)) {
			// Fails through Checker.ArgumentTrue when the list is not searchable per Searchable.
			Checker.ArgumentTrue(Searchable(searchTexts), 1, null);
			if (text.Insearchable(ref range))
				return IndexRange.Invalid;

			// The direction of the normalised range picks the searcher; the out index from
			// RangeOfFast is discarded here.
			if (range.IsForward) {
				int search_index;
				var result = RangeOfFast(text, searchTexts, range, out search_index);
				return result;
			} else {
				var result = LastRangeOfFast(text, searchTexts, range);
				return result;
			}
		}

		/// <summary>指定文字列が含まれるかどうかをチェックする。</summary>
		/// <param name="text">対象文字列</param>
		/// <param name="searchText">含まれるか調べる文字列</param>
		/// <returns>見つかった範囲。見つからなければ無効な範囲</returns>
		public static IndexRange RangeOf(this string text, string searchText, IndexRange range = default(IndexRange),
				StringComparison option = StringComparison.CurrentCulture) {
			// Forward ranges use IndexOf from SearchStart over Length characters. Backward ranges
			// use LastIndexOf, which scans leftward from SearchStart over Length characters. The
			// comparison defaults to CurrentCulture.
			if (text.Insearchable(ref range))
				return IndexRange.Invalid;
			if (range.IsForward)
				return new IndexRange(text.IndexOf(searchText, range.SearchStart, range.Length, option), searchText.Length);
			else
				return new IndexRange(text.LastIndexOf(searchText, range.SearchStart, range.Length, option), searchText.Length);
		}

		/// <summary>指定文字列が含まれるかどうかをチェックする。</summary>
		/// <param name="text">対象文字列</param>
		/// <param name="searchStartText">範囲の始まりを示す文字列</param>
		/// <param name="searchEndText">範囲の終わりを示す文字列</param>
		/// <returns>見つかった範囲。見つからなければ無効な範囲</returns>
		public static IndexRange RangeOf(this string text, string searchStartText, string searchEndText,
				IndexRange range = default(IndexRange),
				StringSearchCatcherOptions mode = StringSearchCatcherOptions.BetweenPatterns,
				StringComparison option = StringComparison.CurrentCulture) {
			// Finds a start marker and an end marker inside range, then returns the span between
			// or around them, depending on mode.
			if (text.Insearchable(ref range))
				return IndexRange.Invalid;
			int startIndex = -1, endIndex = -1;
			if (range.IsForward) {
				startIndex = text.IndexOf(searchStartText, range.SearchStart, range.Length, option);
				if (startIndex < 0) return IndexRange.Invalid;
				// The end search begins after the start marker, and its count shrinks to what
				// remains of the window. With range [0,20) and "<" found at 5, the search runs
				// from 6 with count 20 + (0 - 5 - 1) = 14, still stopping at 20.
				endIndex = text.IndexOf(searchEndText, startIndex + searchStartText.Length, range.Length + (range.SearchStart - startIndex - searchStartText.Length), option);
				if (endIndex < 0) return IndexRange.Invalid;
			} else {
				// Backward search finds the end marker first, then looks leftward from it for the
				// start marker, with the count reduced by the distance already covered from
				// SearchStart.
				endIndex = text.LastIndexOf(searchEndText, range.SearchStart, range.Length, option);
				if (endIndex < 0) return IndexRange.Invalid;
				startIndex = text.LastIndexOf(searchStartText, endIndex, range.Length - (range.SearchStart - endIndex), option);
				if (startIndex < 0) return IndexRange.Invalid;
			}
			// BetweenPatterns excludes both markers; otherwise both are included. In "x<ab>y" with
			// "<" and ">", between gives [2,4) = "ab", the other mode [1,5) = "<ab>".
			if (mode.BetweenPatterns()) {
				startIndex += searchStartText.Length;
			} else {
				endIndex += searchEndText.Length;
			}
			return IndexRange.FromStartNext(startIndex, endIndex, true);
		}

		/// <summary>指定文字列が含まれるかどうかをチェックする。</summary>
		public static IndexRange LastRangeOf(this string text, IList<string> searchTexts, IndexRange range = default(IndexRange)) {
			// The LastRangeOf overloads only convert the range to its backward form (whole text
			// when default) and delegate to the matching RangeOf.
			return text.RangeOf(searchTexts, Backward(range, text));
		}
		/// <summary>指定文字列が含まれるかどうかをチェックする。</summary>
		public static IndexRange LastRangeOf(this string text, string searchText, IndexRange range = default(IndexRange),
				StringComparison option = StringComparison.CurrentCulture) {
			return text.RangeOf(searchText, Backward(range, text), option);
		}
		/// <summary>指定文字列が含まれるかどうかをチェックする。</summary>
		public static IndexRange LastRangeOf(this string text, string searchStartText, string searchEndText,
				IndexRange range = default(IndexRange),
				StringSearchCatcherOptions mode = StringSearchCatcherOptions.BetweenPatterns,
				StringComparison option = StringComparison.CurrentCulture) {
			return text.RangeOf(searchStartText, searchEndText, Backward(range, text), mode, option);
		}

		/// <summary>指定文字列が含まれるかどうかをチェックする。</summary>
		public static T IfExists<T>(this string text, string pattern, Func<IndexRange, T> selector, T @else = default(T), IndexRange range = default(IndexRange)) {
			// Runs selector on the first plain-text hit of pattern within range; an empty range or
			// no hit returns @else without calling selector.
			Checker.ArgumentNotNull(pattern, 1, null);
			Checker.ArgumentNotNull(selector, 1, null);
			if (text.Insearchable(ref range))
				return @else;

			var found = text.RangeOf(pattern, range);
			return found.IsValid ? selector(found) : @else;
		}

		/// <summary>指定文字列が含まれるかどうかをチェックする。</summary>
		public static T IfExists<T>(this string text, string pattern, RegexOptions option,
				Func<Match, T> selector, T @else = default(T), IndexRange range = default(IndexRange)) {
			// The regex variant searches only the range window and passes the Match to selector on
			// success.
			Checker.ArgumentNotNull(pattern, 1, null);
			Checker.ArgumentNotNull(selector, 1, null);
			if (text.Insearchable(ref range))
				return @else;

			var result = text.MatchOf(pattern, option, range);
			return result.Success ? selector(result) : @else;
		}


		/// <summary>指定した文字列すべてにある前方一致文字列を取得する</summary>
		public static string CommonHead(this IEnumerable<string> items) {
			// Takes the first remaining item as the reference and shrinks length to the shortest
			// item and the first mismatch. ["abcd","abx","ab"]: 4 → min(4,3)=3 → mismatch at 2 → 2
			// → "ab". An empty sequence gives "".
			items = items.Where();
			var head = items.FirstOrDefault("");
			int length = head.Length;
			foreach (var item in items.Skip(1)) {
				length = Math.Min(length, item.Length);

				for (int index = 0; index < length; index++) {
					if (head[index] != item[index]) {
						length = index;
						break;
					}
				}
			}
			return head.Substring(0, length);
		}
		/// <summary>指定した文字列すべてにある後方一致文字列を取得する</summary>
		public static string CommonTail(this IEnumerable<string> items) {
			// Compares backward from each string's end, with index counting 1..length from the
			// tail. ["running","going"]: min(7,5)=5, and matches "g","n","i" before 'n' vs 'o'
			// differ, so length is 3 → "ing".
			items = items.Where();
			var head = items.FirstOrDefault("");
			int length = head.Length;
			foreach (var item in items.Skip(1)) {
				length = Math.Min(length, item.Length);

				for (int index = 1; index <= length; index++) {
					if (head[head.Length - index] != item[item.Length - index]) {
						length = index - 1;
						break;
					}
				}
			}
			return head.Substring(head.Length - length);
		}

		/// <summary>文字を範囲で置き換える</summary>
		public static string Replace(this string text, IndexRange range, string after) {
			// Both Start and Next must lie in [0, Length]. The result is prefix + after + suffix:
			// "hello" with [1,3) and "EY" gives "h" + "EY" + "lo" = "hEYlo".
			Checker.NotNull(text, 1, null);
			Checker.ArgumentNotNull(after, 1, null);
			Checker.ArgumentTrue(0 <= range.Start && range.Start <= text.Length, 1, null);
			Checker.ArgumentTrue(0 <= range.Next && range.Next <= text.Length, 1, null);
			return text.Substring(0, range.Start) + after + text.Substring(range.Next);
		}

		/// <summary>指定文字列の内容を、指定パターンから繰り返し検
		/// 索し（左から右方向）、一致したものを指</summary>
		/// <exception cref="T:System.ArgumentNullException">入力、パターン、置換文字列が null の場合。</exception>
		/// <exception cref="T:System.OutOfMemoryException">メモリが不足した場合。</exception>
		/// <exception cref="T:System.ArgumentException"><paramref name="pattern" />は有効な正規表現ではありません。または、<paramref name="option" />に無効な値が含まれている場合。</exception>
		public static string ReplaceByRegex(this string text, string pattern, string replacement,
				RegexOptions option = RegexOptions.None, int replaceMaxCount = -1, IndexRange range = default(IndexRange)) {
			// Unlike the overload at the top of the class, this one edits only within range and
			// builds its replacement through StringEditArgs.
			Checker.ArgumentNotNull(pattern, 1, null);
			Checker.ArgumentNotNull(replacement, 1, null);
			if (text.Insearchable(ref range))
				return text;

			var source = StringSource.FromOrigin(text).LimitOrigin(range);
			var regex = Regex(pattern, option);
			// The replacement is read by StringEditArgs with UseStandardTags, and each match's
			// text comes from its Edit call; the string is not given to Regex.Replace as a
			// substitution pattern.
			var edit = StringEditArgs.FromPattern(replacement, StringEditOptions.UseStandardTags);
			MatchEvaluator replacer = m => edit.Edit(source.SelectInnerInLimited(m), m);

			string replaced;

			// A positive replaceMaxCount caps the number of replacements; zero or a negative value
			// replaces every match in the slice.
			if (replaceMaxCount > 0) {
				replaced = regex.Replace(source.Limited, replacer, replaceMaxCount);
			} else {
				replaced = regex.Replace(source.Limited, replacer);
			}
			return text.Replace(range, replaced);
		}

		/* Searchers *****************************************************************/

		private static SearchNext ToSearchNextMethod(this string valuesSeparator) {
			// Builds a searcher from IndexOf(string, int), which compares with the current
			// culture. An empty separator is rejected because it would be found at every position.
			Checker.NotNull(valuesSeparator, 2, null);
			Checker.ArgumentTrue(valuesSeparator.Length > 0, 2, null);
			return (text, start) => new IndexRange(text.IndexOf(valuesSeparator, start), valuesSeparator.Length);
		}

		/// <summary>
		/// The returned searcher finds the nearest of several separators from start to the end of
		/// the searched string. search_index is captured by the closure and overwritten on each
		/// call.
		/// </summary>
		private static SearchNext ToSearchNextMethod(this IList<string> valuesSeparators) {
			Checker.ArgumentTrue(Searchable(valuesSeparators), 2, null);
			int search_index;
			return (searching, start) => {
				Checker.ArgumentInnerRange(searching, start, 1, null);
				return RangeOfFast(searching, valuesSeparators, IndexRange.FromStartNext(start, searching.Length, true), out search_index);
			};
		}

		/// <summary>
		/// Returns null when args are invalid or no Regex can be built from them; otherwise the
		/// regex or plain-text searcher.
		/// </summary>
		private static SearchNext ToSearchNextMethod(this StringSearchArgs args) {
			if (!args.IsValid)
				return null;
			if (args.Option.UseRegex()) {
				var regex = args.ToRegex(true);
				if (regex == null)
					return null;
				return ToSearchNextMethod(regex);
			}
			return ToSearchNextMethod(args.Pattern);
		}

		private static SearchNext ToSearchNextMethod(this SR::Regex regex) {
			Checker.NotNull(regex, 1, null);
			// Only regexes whose Options pass Forward() are accepted, since AllRangeOfCore always
			// advances start rightward. Each Match is converted with an explicit cast to
			// IndexRange.
			Checker.ArgumentTrue(regex.Options.Forward(), 1, null);
			return (text, start) => (IndexRange)regex.Match(text, start);
		}

		/// <summary>
		/// Goes through Regex(), so the searcher uses the cached compiled instance.
		/// </summary>
		private static SearchNext ToSearchNextMethod(this string pattern, RegexOptions option) {
			return ToSearchNextMethod(Regex(pattern, option));
		}

		/* Search all ****************************************************************/

		private static IEnumerable<IndexRange> AllRangeOfCore(this string text, SearchNext nextSearcher, IndexRange range) {
			// Results are delayed by one step: each hit is held in last_found until the next one
			// is known. A following range that is not IsForward can then be merged into it instead
			// of being yielded separately.
			if (range.IsEmpty)
				yield break;

			int start = range.Start;
			var last_found = IndexRange.Invalid;
			while (start < range.Next) {
				var find_range = nextSearcher(text, start);
				if (!find_range.IsValid)
					break;
				// Guards against a searcher that moves backward, which would otherwise loop
				// forever.
				Checker.StateTrue(find_range.Next >= start, 1, "Next start index is invalid");

				// A hit starting at or past the end of text is the searcher's end signal. The
				// pending hit is flushed, and a non-zero length marks the last Length characters
				// of text, clipped to range, as a backward range.
				if (find_range.Start >= text.Length) {
					// 末尾に達した
					if (last_found.IsValid)
						yield return last_found;
					if (find_range.Length > 0) {
						last_found = IndexRange.FromLength(text.Length).Last(find_range.Length).In(range).Backward;
					} else {
						last_found = IndexRange.Invalid;
					}
					break;
				}

				// An empty hit at the current position advances one character, so zero-width
				// matches are skipped instead of repeating at the same start.
				if (find_range.Next == start) {
					start++;
					continue;
				}

				// A forward hit replaces the pending one after yielding it. A non-forward hit is
				// merged into the pending range with EntireRange, or becomes pending itself, and
				// keeps the backward flag.
				if (find_range.IsForward) {
					if (last_found.IsValid)
						yield return last_found;
					last_found = find_range;
				} else if (last_found.IsValid) {
					last_found = last_found.EntireRange(find_range).Backward;
				} else {
					last_found = find_range.Backward;
				}
				start = find_range.Next;
			}
			// The last pending range is clipped with In(range, true) before being yielded.
			if (last_found.IsValid)
				yield return last_found.In(range, true);
		}

		public static IEnumerable<IndexRange> AllRangeOf(this string text, IList<string> searchTexts, IndexRange range = default(IndexRange)) {
			// The AllRangeOf overloads normalise range first and return an empty sequence when
			// nothing is left to search.
			return text.Insearchable(ref range) ? Enumerable.Empty<IndexRange>() : text.AllRangeOfCore(ToSearchNextMethod(searchTexts), range);
		}

		public static IEnumerable<IndexRange> AllRangeOf(this string text, string searchText, IndexRange range = default(IndexRange)) {
			return text.Insearchable(ref range) ? Enumerable.Empty<IndexRange>() : text.AllRangeOfCore(ToSearchNextMethod(searchText), range);
		}

		public static IEnumerable<IndexRange> AllRangeOf(this string text, string pattern, RegexOptions option, IndexRange range = default(IndexRange)) {
			Checker.NotNull(text, 1, null);
			Checker.ArgumentNotNull(pattern, 1, null);
			if (text.Insearchable(ref range))
				return Enumerable.Empty<IndexRange>();
			return text.AllRangeOfCore(ToSearchNextMethod(pattern, option), range);
		}

		public static IEnumerable<IndexRange> AllRangeOf(this string text, StringSearchArgs args, IndexRange range = default(IndexRange)) {
			Checker.NotNull(text, 1, null);
			Checker.ArgumentNotNull(args, 1, null);
			if (text.Insearchable(ref range))
				return Enumerable.Empty<IndexRange>();

			IEnumerable<IndexRange> founds;
			// In line mode each line is searched separately, and the hits are mapped back to
			// positions in the original text with ToOriginalRangeFromInLimited.
			if (args.Option.EachLine()) {
				// 行単位
				var lines = StringSource.FromOrigin(text).SpritOriginToLines(range);
				founds = lines.SelectMany(line =>
					line.Limited.AllRangeOfCore(ToSearchNextMethod(args), IndexRange.FromLength(line.Limited.Length))
						.Select(r => line.ToOriginalRangeFromInLimited(r)));
			} else {
				// 全体
				founds = text.AllRangeOfCore(ToSearchNextMethod(args), range);
			}
			// The word filter runs against the full text, so neighbouring characters outside the
			// range or line still count.
			if (args.Option.AsWord()) {
				founds = founds.Where(r => r.IsWord(text));
			}
			return founds;
		}

		public static IEnumerable<Match> AllMatchOf(this string text, string pattern, RegexOptions option = RegexOptions.None, IndexRange range = default(IndexRange)) {
			Checker.NotNull(text, 1, null);
			Checker.ArgumentNotNull(pattern, 1, null);
			if (text.Insearchable(ref range))
				return Enumerable.Empty<Match>();
			return text.AllMatchOf(Regex(pattern, option), range);
		}

		public static IEnumerable<Match> AllMatchOf(this string text, SR::Regex regex, IndexRange range = default(IndexRange)) {
			Checker.NotNull(text, 1, null);
			Checker.ArgumentNotNull(regex, 1, null);
			if (text.Insearchable(ref range))
				return Enumerable.Empty<Match>();
			return text.AllMatchOfCore(regex, range);
		}

		private static IEnumerable<Match> AllMatchOfCore(this string text, SR::Regex regex, IndexRange range) {
			// Right-to-left matching starts at range.Next and keeps matches starting at or after
			// range.Start. Left-to-right starts at range.Start and keeps matches ending at or
			// before range.Next.
			if (regex.RightToLeft) {
				var matches = regex.Matches(text, range.Next);
				foreach (Match match in matches) {
					if (range.Start <= match.Index)
						yield return match;
				}
			} else {
				var matches = regex.Matches(text, range.Start);
				foreach (Match match in matches) {
					if (match.Index + match.Length <= range.Next)
						yield return match;
				}
			}
		}

		/* Split *********************************************************************/

		public static IEnumerable<string> Split(this string text, MatrixFormat matrixFormat) {
			// Cuts fixed-width columns whose widths come from StringLength(index), skipping
			// Separator.Length characters after each. Widths 3,2 with separator "|" on "abc|de"
			// give "abc" then "de".
			int index = 0;
			int text_index = 0;
			int separator_length = matrixFormat.Separator.Length;
			while (text_index < text.Length) {
				int length = Math.Min(matrixFormat.StringLength(index++), text.Length - text_index);
				yield return text.Substring(text_index, length);
				text_index += length + separator_length;
			}
		}

		/// <summary>
		/// An empty text yields one empty string unless empty entries are removed; after that,
		/// option is narrowed to its separator mode alone.
		/// </summary>
		private static IEnumerable<string> SplitCore(this string text, SearchNext separatorSearcher, StringSplitAdditionalOptions option) {
			var remove_empty = option.RemoveEmptyEntries();
			if (!remove_empty && text.Length == 0) {
				yield return "";
				yield break;
			}

			option = option.SeparatorOption();
			var last_found = IndexRange.FromStartEmpty(0);
			foreach (var found in text.AllRangeOfCore(separatorSearcher, IndexRange.FromLength(text.Length))) {
				switch (option) {
				// WithSeparator yields each piece and then the separator text itself.
				case StringSplitAdditionalOptions.WithSeparator:
					if (!remove_empty || found.Start > last_found.Next)
						yield return text.Substring(last_found.Next, found.Start - last_found.Next);
					yield return text.Substring(found);
					break;
				// SeparateAfter keeps the separator at the end of the preceding piece: "a,b" gives
				// "a," and later "b".
				case StringSplitAdditionalOptions.SeparateAfter:
					yield return text.Substring(last_found.Next, found.Next - last_found.Next);
					break;
				// SeparateBefore starts each piece at the previous separator's Start, so "a,b"
				// gives "a" and then ",b" from the final yield.
				case StringSplitAdditionalOptions.SeparateBefore:
					yield return text.Substring(last_found.Start, found.Start - last_found.Start);
					break;
				case StringSplitAdditionalOptions.None:
					// Adjacent separators produce an empty piece unless empty entries are removed:
					// "a,,b" gives ["a","","b"] or ["a","b"]. A non-forward hit at position 0
					// yields nothing.
					if (remove_empty && found.Start <= last_found.Next)
						break;
					if (found.Start == 0 && !found.IsForward)
						break;
					yield return text.Substring(last_found.Next, found.Start - last_found.Next);
					break;
				}
				last_found = found;
			}

			if (option == StringSplitAdditionalOptions.SeparateBefore) {
				yield return text.Substring(last_found.Start);
				yield break;
			}
			// The tail is skipped when removal is on and nothing remains, or when the last hit
			// reaches the end and is backward or zero-length. A forward separator at the end still
			// yields a final "", so "a," gives ["a",""].
			if ((remove_empty && text.Length <= last_found.Next) ||
					(last_found.Next == text.Length && (!last_found.IsForward || last_found.Length == 0)))
				yield break;
			yield return text.Substring(last_found.Next);
		}

		public static IEnumerable<string> Split(this string text, string separator, StringSplitAdditionalOptions option) {
			// The Split overloads differ only in the searcher they build; SplitCore does all the
			// splitting.
			return SplitCore(text, ToSearchNextMethod(separator), option);
		}

		public static IEnumerable<string> Split(this string text, string separator, string catcher,
				StringSplitAdditionalOptions option = StringSplitAdditionalOptions.None) {
			return SplitCore(text, ToSearchNextMethod(separator, catcher), option);
		}

		public static IEnumerable<string> Split(this string text, IList<string> separators,
				StringSplitAdditionalOptions option = StringSplitAdditionalOptions.None) {
			return SplitCore(text, ToSearchNextMethod(separators), option);
		}

		public static IEnumerable<string> Split(this string text, IList<string> separators, IList<string> catchers,
				StringSplitAdditionalOptions option = StringSplitAdditionalOptions.None) {
			return SplitCore(text, ToSearchNextMethod(separators, catchers), option);
		}

		/* Separated values **********************************************************/

		private static IEnumerable<string[]> ToSeparatedValuesCore(this IEnumerable<string> lines, SearchNext separatorSearcher, string lineSeparator) {
			// Splits records whose fields may span several lines. with_next_string accumulates the
			// current field, and line_queue collects the fields of the current record.
			Checker.ArgumentNotNull(separatorSearcher, 1, null);
			// A null line separator means fields continued across lines are joined with "\r\n".
			lineSeparator = lineSeparator ?? "\r\n";
			var with_next_string = StaticStringBuilder.Take();
			var line_queue = StaticContainer<Queue<string>>.Take();
			using (var lines_enum = lines.GetEnumerator()) {
				while (true) {
					with_next_string.Clear();
					line_queue.Clear();
					if (!lines_enum.MoveNext())
						break;

					var line = lines_enum.Current;
					var last_found = IndexRange.FromStartEmpty(0);
					while (true) {
						// No further hit means the rest of the line is the record's last field.
						var found = separatorSearcher(line, last_found.Next);
						if (!found.IsValid) {
							with_next_string.Append(line.Substring(last_found.Next));
							line_queue.Enqueue(StaticStringBuilder.ClearString(with_next_string));
							break;
						}
						// Each hit must move past the previous one or signal the end of the line;
						// otherwise the loop could spin forever.
						Checker.StateTrue(found.Next > last_found.Next || found.Start >= line.Length, 1, "Next start index is invalid");

						// At the end of the line, a non-zero length closes the field and drops
						// that many trailing characters. A zero length means the field continues,
						// so the rest of the line plus lineSeparator is appended and scanning
						// resumes on the next line.
						if (found.Start >= line.Length) {
							if (found.Length > 0) {
								// 行末で閉じられた
								with_next_string.Append(line.Substring(last_found.Next, (line.Length - last_found.Next - found.Length).LimitMin(0)));
								line_queue.Enqueue(StaticStringBuilder.ClearString(with_next_string));
								break;
							}
							// 次の行へ続く
							with_next_string.Append(line.Substring(last_found.Next));
							if (lines_enum.MoveNext()) {
								with_next_string.Append(lineSeparator);
								line = lines_enum.Current;
								last_found = IndexRange.FromStartEmpty(0);
								continue;
							}
							line_queue.Enqueue(StaticStringBuilder.ClearString(with_next_string));
							break;
						}

						// A forward hit closes a field with the text returned by OverlapOrInterval
						// of the previous and current hits. A non-forward hit is merged into
						// last_found and closes nothing.
						if (found.IsForward) {
							with_next_string.Append(line.Substring(last_found.OverlapOrInterval(found)));
							line_queue.Enqueue(StaticStringBuilder.ClearString(with_next_string));
							last_found = found;
						} else {
							last_found = last_found.EntireRange(found);
						}
					}
					// ToArray copies the queue, so clearing it for the next record leaves yielded
					// arrays untouched.
					yield return line_queue.ToArray();
				}
			}
			// The pooled queue and builder go back only after enumeration runs to completion.
			StaticContainer<Queue<string>>.Return(line_queue);
			StaticStringBuilder.Return(with_next_string);
		}

		public static IEnumerable<string[]> ToSeparatedValues(this IEnumerable<string> lines, string valuesSeparator, string valuesCatcher) {
			return lines.ToSeparatedValuesCore(ToSearchNextMethod(valuesSeparator, valuesCatcher), null);
		}

		public static IEnumerable<string[]> ToSeparatedValues(this IEnumerable<string> lines, IList<string> valuesSeparators, IList<string> valuesCatchers) {
			return lines.ToSeparatedValuesCore(ToSearchNextMethod(valuesSeparators, valuesCatchers), null);
		}

		public static IEnumerable<string[]> ToSeparatedValues(this IEnumerable<string> lines, IList<string> valuesSeparators, params string[] valuesCatcherArgs) {
			return lines.ToSeparatedValuesCore(ToSearchNextMethod(valuesSeparators, valuesCatcherArgs), null);
		}

		private static IEnumerable<string[]> ToSeparatedValuesCore(this IEnumerable<string> lines, SearchNext separatorSearcher) {
			Checker.ArgumentNotNull(separatorSearcher, 1, null);
			// Each line is split on its own with SplitCore in None mode, so fields cannot span
			// lines here.
			return lines.Select(s => SplitCore(s, separatorSearcher, StringSplitAdditionalOptions.None).ToArrayCast<string>());
		}

		public static IEnumerable<string[]> ToSeparatedValues(this IEnumerable<string> lines, IList<string> valuesSeparators) {
			Checker.ArgumentNotNull(valuesSeparators, 1, null);
			return lines.ToSeparatedValuesCore(ToSearchNextMethod(valuesSeparators));
		}

		public static IEnumerable<string[]> ToSeparatedValues(this IEnumerable<string> lines, string valuesSeparator) {
			Checker.ArgumentNotNull(valuesSeparator, 1, null);
			return lines.ToSeparatedValuesCore(ToSearchNextMethod(valuesSeparator));
		}

		public static IEnumerable<string[]> ToSeparatedValues(this IEnumerable<string> lines, MatrixFormat matrixFormat) {
			// SortedDictionary keyed by column index, so Values come out in column order.
			var list = StaticContainer<SortedDictionary<int, string>>.Take();
			list.Clear();
			int line_count = -1;
			int line_length = 0;
			foreach (var line in lines) {
				if (line_length <= 0) {
					line_count++;
					// LineLength gives how many physical lines make up the next record; the count
					// is read again each time a record completes.
					line_length = matrixFormat.LineLength(line_count);
				}
				int index = -1;
				foreach (var item in line.Split(matrixFormat)) {
					index++;
					// New column indices arrive in order 0,1,2…, so an index at or beyond Count
					// starts a new column. An existing column gets this line's piece appended
					// after LineSeparator.
					if (index >= list.Count) {
						list[index] = item;
					} else {
						list[index] = list[index] + matrixFormat.LineSeparator + item;
					}
				}
				line_length--;
				// With LineLength 2 and one column of width 2, lines "ab" and "cd" yield one
				// record ["ab" + LineSeparator + "cd"].
				if (line_length < 1) {
					yield return list.Values.ToArray();
					list.Clear();
				}
			}
			// A record still short of its line count at the end of input is yielded as is.
			if (line_length > 0) {
				yield return list.Values.ToArray();
				list.Clear();
			}
			StaticContainer<SortedDictionary<int, string>>.Return(list);
		}

		public static IEnumerable<string[]> ToSeparatedValues(this IEnumerable<string> lines, XsvFormat xsvFormat) {
			// Format checks run in priority order: invalid format, then multi-line support, then
			// catchers, and finally plain separators.
			if (!xsvFormat.IsValid)
				return lines.Select(item => TypeInference.Array(item));
			if (xsvFormat.SupportsMultiLine)
				return lines.ToSeparatedValuesCore(ToSearchNextMethod(xsvFormat.Separators, xsvFormat.Catchers), xsvFormat.LineSeparator);
			if (xsvFormat.IsCatchable)
				return lines.Select(line => line.Split(xsvFormat.Separators, xsvFormat.Catchers).ToArrayCast<string>());
			return lines.ToSeparatedValues(xsvFormat.Separators);
		}

		/// <summary>
		/// Forwards to object.Equals. EditorBrowsable(Never) hides it from completion lists in
		/// editors that honour the attribute.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool Equals(object objA, object objB) {
			return object.Equals(objA, objB);
		}

		/// <summary>
		/// Forwards to object.ReferenceEquals and is hidden the same way.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool ReferenceEquals(object objA, object objB) {
			return object.ReferenceEquals(objA, objB);
		}
	}

}
