/*
 * Flags that control how two strings are split into words and compared, which characters, phrases
 * or word order a comparison may ignore, and the result bits a comparison can report, with preset
 * groupings for common searches.
 */
using System;
using System.Windows.Forms;
using PelsaVan.Text;

namespace PelsaVan.Text
{
	[Flags]
	public enum StringCompareOptions
	{
		/// <summary>
		/// パターン文字列に文字列属性が指定されておらず、
		/// 正しく文字列を生成できない。
		/// </summary>
		InvalidString = 0x20000000,

		/// <summary>
		/// 比較対象に差がある。
		/// </summary>
		Different = 0x40000000,

		/// <summary>
		/// 完全一致する。
		/// </summary>
		CompletelyEquals = 0,

		/// <summary>
		/// Shares zero with CompletelyEquals: a result carrying neither Different nor InvalidString
		/// reads as a complete match.
		/// </summary>
		None = 0,

		#region Divide

		/// <summary>
		/// Divide bits occupy 0x1 to 0x200 and together make 0x3FF.
		/// </summary>
		DivideBeforeSpace = 0x1,

		DivideAfterSpace = 0x2,

		DivideBeforeSeparator = 0x4,

		DivideAfterSeparator = 0x8,

		DivideBeforeSymbol = 0x10,

		DivideAfterSymbol = 0x20,

		DivideBeforeNumber = 0x40,

		DivideAfterNumber = 0x80,

		DivideBeforePascalWord = 0x100,

		DivideBeforeBigLetter = 0x200,

		#endregion

		#region Letter Ignore

		IgnoreCase = 0x1000,

		IgnoreSpace = 0x2000,

		IgnoreSeparator = 0x4000,

		IgnoreSymbol = 0x8000,

		IgnoreNumber = 0x10000,

		IgnoreParenthesisBlock =  0x20000, // Bracket

		#endregion

		#region Phrase Ignore

		IgnoreTailPhrase = 0x100000,

		IgnoreHeadPhrase = 0x200000,

		IgnoreIntervalWords = 0x400000,

		#endregion

		#region Word Ignore

		IgnoreWordsOrder = 0x800000,

		IgnoreTailLetters = 0x1000000,

		IgnoreHeadLetters = 0x2000000,

		#endregion

		#region Compound Mode

		/// <summary>
		/// 単語属性を包括的にして検索。
		/// 単語IwがパターンIp1,..,Ipnに対し、、
		/// Ipj in Iw を満たす場合、Iwを一致とする。
		/// </summary>
		CompoundWordContains = IgnoreTailLetters | IgnoreHeadLetters,

		CompoundPhraseContains = IgnoreTailPhrase | IgnoreHeadPhrase,

		CompoundPhrasesWordsContains = IgnoreHeadPhrase | IgnoreIntervalWords | IgnoreTailPhrase | IgnoreWordsOrder,

		/// <summary>
		/// All eight before/after sign and number bits, 0xFF; PascalWord and BigLetter splitting
		/// are not included.
		/// </summary>
		CompoundDivideBySign = 
			DivideBeforeSpace | DivideAfterSpace | 
			DivideBeforeSeparator | DivideAfterSeparator |
			DivideBeforeSymbol | DivideAfterSymbol |
			DivideBeforeNumber | DivideAfterNumber,

		CompoundIgnoreSign =
			IgnoreSpace | IgnoreSeparator | IgnoreSymbol,

		/// <summary>
		/// Splits on every divider, ignores case, signs and bracketed blocks and lets a phrase
		/// match with extra text at either end; IgnoreNumber, IgnoreWordsOrder and letter trimming
		/// stay off.
		/// </summary>
		CompoundDefaultLabelSearch =
			CompoundDivideBySign |
			DivideBeforePascalWord | DivideBeforeBigLetter |
			CompoundPhraseContains |
			IgnoreCase |
			IgnoreSeparator |
			IgnoreSpace |
			IgnoreSymbol |
			IgnoreParenthesisBlock,

		#endregion

		#region All

		AllDivideMode = CompoundDivideBySign | DivideBeforePascalWord | DivideBeforeBigLetter,

		AllLetterIgnoreMode = CompoundIgnoreSign | IgnoreCase | IgnoreNumber,

		/// <summary>
		/// Brings IgnoreWordsOrder in through CompoundPhrasesWordsContains, so phrase mode also
		/// drops word order.
		/// </summary>
		AllPhraseCompareMode = CompoundPhrasesWordsContains | IgnoreParenthesisBlock,

		AllWordCompareMode = CompoundWordContains,

		/// <summary>
		/// Exactly the OR of every option bit: 0x3FF dividing, 0x3F000 letter ignoring, 0xF00000
		/// phrase and order, 0x3000000 letter trimming; the result bits InvalidString and Different
		/// lie above it.
		/// </summary>
		AllMode = 0x3F3F3FF,

		#endregion
	}

	/// <summary>
	/// Splitting options kept apart from comparison; the separator bits sit at 0x10 and 0x20, clear
	/// of RemoveEmptyEntries at 0x1.
	/// </summary>
	[Flags]
	public enum StringSplitAdditionalOptions
	{
		None = 0,

		SeparateBefore = 0x10,

		SeparateAfter = 0x20,

		/// <summary>
		/// Setting both bits keeps the separator on both sides of the split point.
		/// </summary>
		WithSeparator = SeparateBefore | SeparateAfter,

		/// <summary>
		/// Parser対象の空文字を除去する。
		/// 代替文字列における空文字は、空文字として扱われる。
		/// </summary>
		RemoveEmptyEntries = 0x1,
	}
}
