/*
 * Flags choosing how a number string is parsed or rewritten: which surrounding whitespace, lines,
 * signs and symbols are accepted, which radix specifier applies, and how output is shaped,
 * followed by preset combinations built from these bits.
 */
using System;

namespace PelsaVan.Text
{
	[Flags]
	public enum ExtendedNumberStyles
	{
		None = 0,

		#region DecStylesEx

		/// <summary>
		/// 予め文字列中に含まれる空白（制御文字を含む）を除去する。
		/// 自動的に、移行以外の全てのオプションによる処理に先立って行われる。
		/// </summary>
		AllowLeadingWhite = 0x1,

		AllowTrailingWhite = 0x2,

		/// <summary>
		/// ((Allow|Prohibit)CutHead対策済み)。
		/// </summary>
		LeadingSign = 0x4,

		TrailingSign = 0x8,

		/// <summary>
		/// パレンセスいずれかのペアのブロック内文字列を自動的に除去し、
		/// parenthesisを正負のシンボルとして処理する。
		/// 改行に関してはpredicateを持たないため、
		/// BlockForwarding内Lineまで。（それ以上がブロック内に含まれていても除外）
		/// 個数の整合性は取らないので、
		/// 適合性の確認はIntegrateFunctionでする事。
		/// </summary>
		Parentheses = 0x10,

		/// <summary>
		/// 小数点を「.」として扱う。
		/// FloatへのParsingに拡張。
		/// </summary>
		AllowDecimalPoint = 0x20,

		/// <summary>
		/// ((Allow|Prohibit)CutHead対策済み)。
		/// 桁区切り文字の扱いの違いにより、
		/// DecSpecifierのスタイルとHexSpecifierのスタイルを
		/// 自動的に選択してParseする。
		/// </summary>
		AllowThousands = 0x40,

		/// <summary>
		/// ((Allow|Prohibit)CutHead対策済み)。
		/// "E"をベース文字、"^"を指数符号としたBaseExponent形式の文字列の
		/// Parsingに拡張。
		/// それに付随して、ALL_BASE_ORDERSの底は底の文字列表現が「e」の時はDec、
		/// 「10」の時はHexを指数符号として扱う。
		/// </summary>
		AllowExponent = 0x80,

		/// <summary>
		/// ((Allow|Prohibit)CutHead対策済み)。
		/// </summary>
		AllowCurrencySymbol = 0x100,

		/// <summary>
		/// ProhibitCutHead and ProhibitCutTail use the same bit values as the members of the same
		/// name in TextAlignment.
		/// </summary>
		ProhibitCutHead = 0x1000000,

		ProhibitCutTail = 0x2000000,

		AllowCutExponentLeadingZero = 0x04000000,

		#endregion

		/// <summary>
		/// Hex is chosen by this bit alone, so it can be tested independently of the decimal-style
		/// Allow bits around it.
		/// </summary>
		HexSpecifier = 0x200,

		#region Dec&HexStyles

		/// <summary>
		/// ((Allow|Prohibit)CutHead対策済み)
		/// </summary>
		AllowLeadingZero = 0x8000000,

		#endregion

		/// <summary>
		/// 連続する改行文字を取り払う。
		/// 行間を調整するのに有効。
		/// </summary>
		AllowLeadingLine = 0x1000,

		/// <summary>
		/// ((Allow|Prohibit)CutHead対策済み)。
		/// ParseString中に含まれる改行文字をSpaceに変換する。
		/// </summary>
		AllowTrailingLine = 0x2000,

		AllowPercentSymbol = 0x4000,

		/// <summary>
		/// 0x 0X B0X n#等のPrefixを認識できるようになる。
		/// </summary>
		AllowHexPrefix = 0x8000,

		/// <summary>
		/// Being zero, decimal is the absence of any other specifier bit; testing this flag with a
		/// bitwise AND always yields zero, so compare the specifier bits against zero instead.
		/// </summary>
		DecSpecifier = 0,

		BitSpecifier = 0x10000,

		OctSpecifier = 0x20000,

		CharWordSpecifier = 0x40000,

		CharWordSpecifier5 = 0x80000,

		#region EditNumberString

		/// <summary>
		/// 符号を保持する。
		/// </summary>
		SignStricted = 0x100000,

		UnsignStricted = 0x200000,

		UseLowerChar = 0x400000,

		/// <summary>
		/// Whitespace and line bits only, 0x3003; every preset below starts from it.
		/// </summary>
		General = AllowLeadingWhite | AllowTrailingWhite |
				  AllowLeadingLine | AllowTrailingLine,

		BitNumber = General | BitSpecifier,

		OctNumber = General | OctSpecifier,

		CharWord = General | CharWordSpecifier,

		CharWord5 = General | CharWordSpecifier5,

		RoundTrip = 0x800000,

		/// <summary>
		/// DecSpecifier adds nothing, so Integer is General plus LeadingSign, 0x3007.
		/// </summary>
		Integer = General | LeadingSign | DecSpecifier,

		/// <summary>
		/// Adds trailing sign, decimal point and thousands to Integer, giving 0x306F.
		/// </summary>
		Number = General | LeadingSign | TrailingSign | DecSpecifier | AllowDecimalPoint | AllowThousands,

		/// <summary>
		/// AllowExponent
		/// AllowDecimalPoint
		/// AllowLeadingLine
		/// </summary>
		Exponent =
			General | LeadingSign |
			AllowDecimalPoint | AllowExponent | AllowCutExponentLeadingZero,

		/// <summary>
		/// Same as Exponent without AllowExponent, so Exponent equals Float | AllowExponent.
		/// </summary>
		Float =
			General | LeadingSign |
			AllowDecimalPoint | AllowCutExponentLeadingZero,

		Currency =
			General | LeadingSign | TrailingSign | Parentheses |
			AllowCurrencySymbol | AllowDecimalPoint | AllowThousands,

		/// <summary>
		/// 0x200 | 0x3003 | 0x8000 = 0xB203; no sign bits, so signed hex strings are not covered by
		/// this preset.
		/// </summary>
		HexNumber = HexSpecifier | General | AllowHexPrefix,

		/// <summary>
		/// Inherits Float's decimal point and exponent-zero trimming, plus the percent symbol.
		/// </summary>
		Percent = Float | AllowPercentSymbol,

		#endregion

		/// <summary>
		/// Collects the Allow-style input bits only; it leaves out every specifier, ProhibitCutHead
		/// and ProhibitCutTail, AllowLeadingZero, AllowCutExponentLeadingZero and
		/// AllowPercentSymbol.
		/// </summary>
		Any = AllowLeadingWhite | AllowTrailingWhite |
			  LeadingSign | TrailingSign | Parentheses |
			  AllowDecimalPoint | AllowThousands | AllowExponent | AllowCurrencySymbol |
			  AllowLeadingLine | AllowTrailingLine |
			  AllowHexPrefix
	}
}
