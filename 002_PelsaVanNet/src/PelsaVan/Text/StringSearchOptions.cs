/*
 * Search flags that pair the library's own forwarding switches with values copied straight from
 * RegexOptions, so one value can describe both how text is walked and how a regex is built.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PelsaVan.Text;

namespace PelsaVan.Text
{
	[Flags]
	public enum StringSearchOptions
	{
		None = 0,

		#region Forwarding

		/// <summary>
		/// Forwarding bits start at 0x10000, above every RegexOptions value, so masking them off
		/// and casting the remainder yields a valid RegexOptions.
		/// </summary>
		UseRegex = 0x00010000,

		EachLine = 0x00020000,

		/// <summary>
		/// パターン文字列を単語として探索する。
		/// すなわち、検索対象の文字列の(Head,Tail)=(n-1, n+L-1)において、
		/// (n==0 || \w[n-1])&&\w[n]&&\w[n+L] == false を満たす部分のみ検索対象とする。
		/// 他との関係は以下のようになる。
		///		LetterIgnore/UseRegex:DefautDivisionがついている時有効にする。
		///		_NoCaptured:無効
		///		_UseEscape:無効
		/// </summary>
		AsWord = 0x00040000,

		#endregion

		#region RegexOptions

		/// <summary>
		/// Each member below is cast from the RegexOptions member of the same name, so the numeric
		/// values match one for one.
		/// </summary>
		IgnoreCase = (int)RegexOptions.IgnoreCase,

		Multiline = (int)RegexOptions.Multiline,

		ExplicitCapture = (int)RegexOptions.ExplicitCapture,

		Compiled = (int)RegexOptions.Compiled,

		Singleline = (int)RegexOptions.Singleline,

		IgnorePatternWhitespace = (int)RegexOptions.IgnorePatternWhitespace,

		RightToLeft = (int)RegexOptions.RightToLeft,

		ECMAScript = (int)RegexOptions.ECMAScript,

		CultureInvariant = (int)RegexOptions.CultureInvariant,

		#endregion
	}
}
