/* Name spaces ****************************************************************/
using System;
using System.Collections.Generic;

using PelsaVan.Text;

namespace PelsaVan {
	public static partial class StringExtensions {

		/* Lines *********************************************************************/

		/// <summary>指定行の先頭位置を返す。指定行が無ければ -1。</summary>
		/// <param name="text">対象文字列</param>
		/// <param name="lineIndex">行番号(0から)</param>
		private static int IndexOfLineStart(string text, int lineIndex) {
			if (lineIndex < 0) return -1;
			var start = 0;
			for (var line = 0; line < lineIndex; line++) {
				start = text.IndexOf('\n', start);
				if (start < 0) return -1;
				start++;
			}
			return start;
		}

		/* Fast search ***************************************************************/

		/// <summary>指定範囲内で、指定文字列のいずれかが最初に現れる範囲を求める。同じ位置ではリストの先のものを優先する。</summary>
		/// <param name="text">対象文字列</param>
		/// <param name="searchTexts">検索する文字列のリスト</param>
		/// <param name="range">検索範囲(文字列の内側)</param>
		/// <param name="searchIndex">見つかった文字列の <paramref name="searchTexts" /> での添字。見つからなければ -1</param>
		/// <returns>見つかった範囲。見つからなければ無効な範囲</returns>
		private static unsafe IndexRange RangeOfFast(string text, IList<string> searchTexts, IndexRange range, out int searchIndex) {
			fixed (char* pt_top = text) {
				// pt_last is the range end. RangeOfFastEquals stops there, so a match must lie
				// wholly inside the range.
				var pt_last = pt_top + range.Next;
				for (var index = range.Start; index < range.Next; index++) {
					var now = pt_top + index;
					InnerRangeSafe(text, pt_top, now);
					// At each position every search text is tried in list order. The earliest
					// position therefore wins, and at the same position the earlier list entry
					// wins.
					for (var search_index = 0; search_index < searchTexts.Count; search_index++) {
						fixed (char* pt_search = searchTexts[search_index]) {
							if (RangeOfFastEquals(now, pt_search, pt_last)) {
								searchIndex = search_index;
								return new IndexRange(index, searchTexts[search_index].Length);
							}
						}
					}
				}
			}
			searchIndex = -1;
			return IndexRange.Invalid;
		}

		/// <summary>指定範囲内で、指定文字列のいずれかが最後に現れる範囲を求める。同じ位置ではリストの先のものを優先する。</summary>
		/// <param name="text">対象文字列</param>
		/// <param name="searchTexts">検索する文字列のリスト</param>
		/// <param name="range">検索範囲(文字列の内側)</param>
		/// <returns>見つかった範囲。見つからなければ無効な範囲</returns>
		private static unsafe IndexRange LastRangeOfFast(string text, IList<string> searchTexts, IndexRange range) {
			fixed (char* pt_top = text) {
				var pt_last = pt_top + range.Next;
				// The scan starts at range.End, the last index inside the range, and walks back.
				// The first hit is the rightmost match start.
				for (var index = range.End; index >= range.Start; index--) {
					var now = pt_top + index;
					InnerRangeSafe(text, pt_top, now);
					for (var search_index = 0; search_index < searchTexts.Count; search_index++) {
						fixed (char* pt_search = searchTexts[search_index]) {
							if (RangeOfFastEquals(now, pt_search, pt_last)) {
								return new IndexRange(index, searchTexts[search_index].Length);
							}
						}
					}
				}
			}
			return IndexRange.Invalid;
		}

		/* Searchers with catchers ***************************************************/

		/// <summary>囲み文字列で囲まれた部分を1つの値として扱う、区切り文字列の検索方法を作る。</summary>
		/// <param name="valuesSeparator">区切り文字列</param>
		/// <param name="valuesCatcher">値を囲む文字列(開きと閉じが同じ)</param>
		private static SearchNext ToSearchNextMethod(this string valuesSeparator, string valuesCatcher) {
			return ToSearchNextMethod(new[] { valuesSeparator }, new[] { valuesCatcher });
		}

		/// <summary>囲み文字列で囲まれた部分を1つの値として扱う、区切り文字列の検索方法を作る。</summary>
		/// <param name="valuesSeparators">区切り文字列のリスト</param>
		/// <param name="valuesCatchers">値を囲む文字列のリスト(開きと閉じが同じ)</param>
		/// <returns>
		/// 次の区切りの範囲を返す検索方法。見つからなければ無効な範囲。
		/// 値の先頭の開き文字列は逆順の範囲で返す(前の区切りと合わせる)。
		/// 閉じ文字列は続く区切りと合わせた範囲で返す。
		/// 行末で閉じたときは (文字列の長さ, 閉じ文字列の長さ)、閉じずに次の行へ続くときは (文字列の長さ, 0) を返す。
		/// </returns>
		private static SearchNext ToSearchNextMethod(this IList<string> valuesSeparators, IList<string> valuesCatchers) {
			Checker.ArgumentTrue(Searchable(valuesSeparators), 2, null);
			Checker.ArgumentTrue(Searchable(valuesCatchers), 2, null);
			int search_index;
			string closing = null;	// 囲みの中にあるときの閉じ文字列
			return (searching, start) => {
				// The returned delegate keeps the open catcher in closing between calls, so one
				// searcher must not be shared across unrelated texts. ToSeparatedValuesCore relies
				// on this state to continue a quoted value onto the next line.
				if (closing == null) {
					// 値の先頭が開き文字列なら、囲みの中に入る
					for (var index = 0; index < valuesCatchers.Count; index++) {
						if (string.CompareOrdinal(searching, start, valuesCatchers[index], 0, valuesCatchers[index].Length) == 0) {
							closing = valuesCatchers[index];
							// The opening catcher is returned as a backward range (third argument
							// false). The callers merge backward ranges into the preceding
							// separator, so the value starts after the opening text.
							return new IndexRange(start, closing.Length, false);
						}
					}
					return RangeOfFast(searching, valuesSeparators, IndexRange.FromStartNext(start, searching.Length, true), out search_index);
				}

				// 囲みの中: 区切りか行末が続く閉じ文字列を探す
				for (var close_start = searching.IndexOf(closing, start, StringComparison.Ordinal); close_start >= 0;
						close_start = searching.IndexOf(closing, close_start + closing.Length, StringComparison.Ordinal)) {
					var close_next = close_start + closing.Length;
					if (close_next == searching.Length) {
						// 行末で閉じられた
						closing = null;
						return new IndexRange(searching.Length, close_next - close_start);
					}
					for (var index = 0; index < valuesSeparators.Count; index++) {
						if (string.CompareOrdinal(searching, close_next, valuesSeparators[index], 0, valuesSeparators[index].Length) == 0) {
							closing = null;
							// The returned range covers the closing catcher and the separator
							// after it, so both are dropped from the value.
							return IndexRange.FromStartNext(close_start, close_next + valuesSeparators[index].Length, true);
						}
					}
				}
				// 次の行へ続く
				return new IndexRange(searching.Length, 0);
			};
		}
	}
}
