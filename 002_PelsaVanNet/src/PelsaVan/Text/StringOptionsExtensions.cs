/*
 * Provides extension methods that read and rewrite bit flags on the option enums used for string
 * search, splitting, editing, comparison, number formatting and text alignment. A one-argument
 * form tests a flag or extracts a masked group. A two-argument form returns a copy with that flag
 * or group replaced and every other bit of the input kept. Nothing is stored: the private mask
 * constants are the only shared data, and some of them overlap, so the order of replacing calls on
 * ExtendedNumberStyles decides the shared bits. ToFormatStyle maps a format character to a preset
 * style, and DecSpecifier, InsertEachInterval and HorizontalOverWidth are built from the smaller
 * readers.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PelsaVan.Text {
	/// <summary>文字列操作関連の機能の、メソッド実行に影響する各オプションのための拡張メソッドを集めたクラスです。</summary>
	public static class StringOptionsExtensions {

		#region 定数

		/// <summary>StringSearchPlaces の選択範囲関連のオプションを発見するためのマスクを表します。</summary>
		private const StringSearchPlaces CheckSelectingMask = StringSearchPlaces.Selection | StringSearchPlaces.AfterSelection;

		/// <summary>StringSearchPlaces の最後に見つかった文字列関連のオプションを発見するためのマスクを表します。</summary>
		private const StringSearchPlaces CheckFoundMask = StringSearchPlaces.LastFound;

		/// <summary>StringSearchPlaces の内部行関連のオプションを発見するためのマスクを表します。</summary>
		private const StringSearchPlaces CheckLinerMask = StringSearchPlaces.InnerLines;

		/// <summary>StringSearchOptions の System.Text.RegularExpressions.RegexOptions に対応するオプションを発見するためのマスクを表します。</summary>
		private const StringSearchOptions CheckRegexMask = StringSearchOptions.IgnoreCase
														 | StringSearchOptions.Multiline
														 | StringSearchOptions.ExplicitCapture
														 | StringSearchOptions.Compiled
														 | StringSearchOptions.Singleline
														 | StringSearchOptions.IgnorePatternWhitespace
														 | StringSearchOptions.RightToLeft
														 | StringSearchOptions.ECMAScript
														 | StringSearchOptions.CultureInvariant;

		/// <summary>StringSplitAdditionalOptions 区切り文字関連のオプションを発見するためのマスクを表します。</summary>
		private const StringSplitAdditionalOptions CheckSeparatorMask = StringSplitAdditionalOptions.WithSeparator;

		/// <summary>ExtendedNumberStyles の揃えアルゴリズム関連のオプションを発見するためのマスクを表します。</summary>
		private const ExtendedNumberStyles CheckAlignMask = ExtendedNumberStyles.AllowLeadingWhite
														  | ExtendedNumberStyles.AllowTrailingWhite
														  | ExtendedNumberStyles.ProhibitCutHead
														  | ExtendedNumberStyles.ProhibitCutTail
														  | ExtendedNumberStyles.AllowLeadingLine
														  | ExtendedNumberStyles.AllowTrailingLine;

		/// <summary>ExtendedNumberStyles の System.Globalization.NumberStyles に対応するオプションを発見するためのマスクを表します。</summary>
		private const ExtendedNumberStyles CheckOriginalMask = ExtendedNumberStyles.AllowLeadingWhite
															 | ExtendedNumberStyles.AllowTrailingWhite
															 | ExtendedNumberStyles.LeadingSign
															 | ExtendedNumberStyles.TrailingSign
															 | ExtendedNumberStyles.Parentheses
															 | ExtendedNumberStyles.AllowDecimalPoint
															 | ExtendedNumberStyles.AllowThousands
															 | ExtendedNumberStyles.AllowExponent
															 | ExtendedNumberStyles.AllowCurrencySymbol
															 | ExtendedNumberStyles.HexSpecifier;

		/// <summary>ExtendedNumberStyles の符号の判別方法や、
		/// 符号の付加条件関連のオプションを発見するためのマスクを表します。</summary>
		private const ExtendedNumberStyles CheckSignModeMask = ExtendedNumberStyles.LeadingSign
															 | ExtendedNumberStyles.TrailingSign
															 | ExtendedNumberStyles.Parentheses
															 | ExtendedNumberStyles.SignStricted
															 | ExtendedNumberStyles.UnsignStricted;

		/// <summary>ExtendedNumberStyles の特定の値形式でのみ使われるオプションを発見するためのマスクを表します。</summary>
		private const ExtendedNumberStyles CheckSpecifierMask = ExtendedNumberStyles.HexSpecifier
															  | ExtendedNumberStyles.BitSpecifier
															  | ExtendedNumberStyles.OctSpecifier
															  | ExtendedNumberStyles.CharWordSpecifier
															  | ExtendedNumberStyles.CharWordSpecifier5;

		/// <summary>TextAlignment の水平配置関連のオプションを発見するためのマスクを表します。</summary>
		private const TextAlignment CheckHorizontalMask = TextAlignment.HorizontalDock;

		/// <summary>TextAlignment の垂直配置関連のオプションを発見するためのマスクを表します。</summary>
		private const TextAlignment CheckVerticalMask = TextAlignment.VerticalDock;

		#endregion

		#region 便利メソッド



		/// <summary>指定したオブジェクトのインスタンスが等しいか判断します。</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool Equals(object objA, object objB) {
			// Forwards to object.Equals, which returns true for two nulls and otherwise uses
			// objA's Equals override. EditorBrowsableState.Never keeps this and ReferenceEquals
			// out of editor completion lists when the class name is typed, so only the extension
			// helpers are offered there.
			return object.Equals(objA, objB);
		}

		/// <summary>指定した 2 つのオブジェクトのインスタンスが同一のオブジェクトか判断します。</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool ReferenceEquals(object objA, object objB) {
			// Forwards to object.ReferenceEquals. It compares identity only, so two boxed copies
			// of the same enum value give false.
			return object.ReferenceEquals(objA, objB);
		}

		#endregion

		#region StringSearchPlaces



		/// <summary>StringSearchPlaces が選択範囲場所の情報だけ含んだ値を返します。</summary>
		public static StringSearchPlaces SelectingOption(this StringSearchPlaces option) {
			// The result is 0 when neither selection place is set. Otherwise it is Selection,
			// AfterSelection or both, so it can be compared directly against those members.
			return option & CheckSelectingMask;
		}

		/// <summary>指定した StringSearchPlaces の選択範囲場所に該当するビットを置き換えて返します。</summary>
		public static StringSearchPlaces SelectingOption(this StringSearchPlaces option, StringSearchPlaces changeValue) {
			// Bits of option outside the mask pass through, and the bits inside come only from
			// changeValue. For example, if option holds MultiText and Selection and changeValue is
			// AfterSelection, the result holds MultiText and AfterSelection. Any other place in
			// changeValue is ignored.
			return (option & ~CheckSelectingMask) | (changeValue & CheckSelectingMask);
		}

		/// <summary>StringSearchPlaces が最後に見つかった文字列場所の情報だけ含んだ値を返します。</summary>
		public static StringSearchPlaces FoundOption(this StringSearchPlaces option) {
			// Returns LastFound when set and 0 otherwise, so the result can be used as a flag
			// value as well as a test.
			return option & CheckFoundMask;
		}

		/// <summary>指定した StringSearchPlaces の最後に見つかった文字列場所に該当するビットを置き換えて返します。</summary>
		public static StringSearchPlaces FoundOption(this StringSearchPlaces option, StringSearchPlaces changeValue) {
			// Same replace rule as SelectingOption: a changeValue without LastFound clears it, and
			// the rest of changeValue is discarded.
			return (option & ~CheckFoundMask) | (changeValue & CheckFoundMask);
		}

		/// <summary>StringSearchPlaces が内部行場所の情報だけ含んだ値を返します。</summary>
		public static StringSearchPlaces LinerOption(this StringSearchPlaces option) {
			// Returns InnerLines or 0. The masking form is kept so it can be passed back to the
			// replacing overload unchanged.
			return option & CheckLinerMask;
		}

		/// <summary>指定した StringSearchPlaces の内部行場所に該当するビットを置き換えて返します。</summary>
		public static StringSearchPlaces LinerOption(this StringSearchPlaces option, StringSearchPlaces changeValue) {
			// Replaces only the InnerLines bit. The other places in changeValue are discarded
			// rather than merged.
			return (option & ~CheckLinerMask) | (changeValue & CheckLinerMask);
		}

		/// <summary>指定した StringSearchPlaces が複数行テキスト場所フラグを含むか判断します。</summary>
		public static bool MultiText(this StringSearchPlaces option) {
			// The test is "!= 0", so if MultiText is made of several bits, any one of them makes
			// this true.
			return ((option & StringSearchPlaces.MultiText) != 0);
		}

		/// <summary>指定した StringSearchPlaces がファイル場所フラグを含むか判断します。</summary>
		public static bool Files(this StringSearchPlaces option) {
			return ((option & StringSearchPlaces.Files) != 0);
		}

		/// <summary>指定した StringSearchPlaces がフォルダ場所フラグを含むか判断します。</summary>
		public static bool Folder(this StringSearchPlaces option) {
			return ((option & StringSearchPlaces.Folder) != 0);
		}

		/// <summary>指定した StringSearchPlaces の複数行テキスト場所フラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchPlaces MultiText(this StringSearchPlaces option, bool changeValue) {
			// "&" binds tighter than "|", so the expression first clears MultiText and then ORs it
			// back only when changeValue is true. A false value clears the flag, and calling twice
			// with the same value gives the same result.
			return (StringSearchPlaces)((int)option & ~ (int)StringSearchPlaces.MultiText | (changeValue ? (int)StringSearchPlaces.MultiText : 0));
		}

		/// <summary>指定した StringSearchPlaces のファイル場所フラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchPlaces Files(this StringSearchPlaces option, bool changeValue) {
			// Same clear-then-set order as the MultiText setter. Files(option, false) on a value
			// without Files returns option unchanged.
			return (StringSearchPlaces)((int)option & ~ (int)StringSearchPlaces.Files | (changeValue ? (int)StringSearchPlaces.Files : 0));
		}

		/// <summary>指定した StringSearchPlaces のフォルダ場所フラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchPlaces Folder(this StringSearchPlaces option, bool changeValue) {
			// The flag is cleared before the conditional OR, so a stale Folder bit cannot survive
			// a false argument.
			return (StringSearchPlaces)((int)option & ~ (int)StringSearchPlaces.Folder | (changeValue ? (int)StringSearchPlaces.Folder : 0));
		}
		#endregion

		#region StringSearchCatcherOptions



		/// <summary>StringSearchCatcherOptions に区切り文字を含む処理モードを指定するフラグが含まれていないか判断します。</summary>
		public static bool WithSeparator(this StringSearchCatcherOptions option) {
			// No flag of its own backs this reader. It is the complement of BetweenPatterns, so a
			// value of 0 reports true here and false from BetweenPatterns, and exactly one of the
			// two readers is true for any input.
			return (option & StringSearchCatcherOptions.BetweenPatterns) == 0;
		}

		/// <summary>StringSearchCatcherOptions がパターンの間を返す処理モードを指定するフラグを含むか判断します。</summary>
		public static bool BetweenPatterns(this StringSearchCatcherOptions option) {
			// The opposite reader of WithSeparator. Setting BetweenPatterns through the overload
			// below is also how WithSeparator is turned off.
			return ((option & StringSearchCatcherOptions.BetweenPatterns) != 0);
		}

		/// <summary>指定した StringSearchCatcherOptions のパターン間フラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchCatcherOptions BetweenPatterns(this StringSearchCatcherOptions option, bool changeValue) {
			// Passing false clears BetweenPatterns, which is the only way to make WithSeparator
			// report true again.
			return (StringSearchCatcherOptions)((int)option & ~ (int)StringSearchCatcherOptions.BetweenPatterns | (changeValue ? (int)StringSearchCatcherOptions.BetweenPatterns : 0));
		}
		#endregion

		#region StringSearchOptions



		/// <summary>StringSearchOptions の情報から System.Text.RegularExpressions.RegexOptions として使えるフラグのみ抽出して返します。</summary>
		public static RegexOptions RegexOption(this StringSearchOptions option) {
			// Keeps only the bits named in CheckRegexMask and reinterprets them as RegexOptions.
			// For example, UseRegex with IgnoreCase yields a value carrying just the IgnoreCase
			// bit, ready for a Regex constructor.
			return (RegexOptions)((int)option & (int)CheckRegexMask);
		}

		/// <summary>指定した StringSearchOptions に指定した System.Text.RegularExpressions.RegexOptions を合わせて置き換えて返します。</summary>
		public static StringSearchOptions RegexOption(this StringSearchOptions option, RegexOptions changeValue) {
			// The RegexOptions value is masked with the same constant before merging, so a
			// RegexOptions bit outside CheckRegexMask is dropped. The search-only members of
			// option, such as UseRegex and EachLine, survive because they are outside the cleared
			// range.
			return (StringSearchOptions)(((int)option & ~(int)CheckRegexMask) | ((int)changeValue & (int)CheckRegexMask));
		}


		/// <summary>指定した StringSearchOptions に正規表現を使用する指定が含まれているか判断します。</summary>
		public static bool UseRegex(this StringSearchOptions option) {
			// UseRegex is outside CheckRegexMask, so this flag is not passed to RegexOptions by
			// RegexOption and is read only through this method.
			return ((option & StringSearchOptions.UseRegex) != 0);
		}

		/// <summary>指定した StringSearchOptions に逐次行処理を使用する指定が含まれているか判断します。</summary>
		public static bool EachLine(this StringSearchOptions option) {
			// EachLine is also outside the regex mask, so it has to be read here rather than from
			// the RegexOption result.
			return ((option & StringSearchOptions.EachLine) != 0);
		}

		/// <summary>指定した StringSearchOptions に単語として処理する指定が含まれているか判断します。</summary>
		public static bool AsWord(this StringSearchOptions option) {
			// Outside the regex mask as well, so RegexOption(option, value) keeps AsWord whatever
			// value holds.
			return ((option & StringSearchOptions.AsWord) != 0);
		}

		/// <summary>指定した StringSearchOptions に後ろから探索する指定が含まれていないか判断します。</summary>
		public static bool Forward(this StringSearchOptions option) {
			// Reads the RightToLeft bit inverted, because no Forward member exists. For any input,
			// Forward and RightToLeft return opposite results.
			return ((option & StringSearchOptions.RightToLeft) == 0);
		}

		/// <summary>指定した StringSearchOptions に大文字/小文字を区別しない指定が含まれているか判断します。</summary>
		public static bool IgnoreCase(this StringSearchOptions option) {
			// Reads the same bit that RegexOption would carry over as RegexOptions.IgnoreCase.
			return ((option & StringSearchOptions.IgnoreCase) != 0);
		}

		/// <summary>指定した StringSearchOptions に複数行モードの指定が含まれているか判断します。</summary>
		public static bool Multiline(this StringSearchOptions option) {
			return ((option & StringSearchOptions.Multiline) != 0);
		}

		/// <summary>指定した StringSearchOptions に明示的なキャプチャの指定が含まれているか判断します。</summary>
		public static bool ExplicitCapture(this StringSearchOptions option) {
			return ((option & StringSearchOptions.ExplicitCapture) != 0);
		}

		/// <summary>指定した StringSearchOptions にコンパイル済みの指定が含まれているか判断します。</summary>
		public static bool Compiled(this StringSearchOptions option) {
			return ((option & StringSearchOptions.Compiled) != 0);
		}

		/// <summary>指定した StringSearchOptions や単一行モードの指定が含まれているか判断します。</summary>
		public static bool Singleline(this StringSearchOptions option) {
			// The reader tests Singleline only. The phrase "や" in its summary joins nothing in the
			// code.
			return ((option & StringSearchOptions.Singleline) != 0);
		}

		/// <summary>指定した StringSearchOptions にドキュメント外の空白を無視する指定が含まれているか判断します。</summary>
		public static bool IgnorePatternWhitespace(this StringSearchOptions option) {
			return ((option & StringSearchOptions.IgnorePatternWhitespace) != 0);
		}

		/// <summary>指定した StringSearchOptions に左から右ではなく右から左に探索する指定が含まれているか判断します。</summary>
		public static bool RightToLeft(this StringSearchOptions option) {
			// The same bit as Forward, read without the inversion.
			return ((option & StringSearchOptions.RightToLeft) != 0);
		}

		/// <summary>指定した StringSearchOptions に日本語対応ではなく ECMAScript を準拠する指定が含まれているか判断します。</summary>
		public static bool ECMAScript(this StringSearchOptions option) {
			return ((option & StringSearchOptions.ECMAScript) != 0);
		}

		/// <summary>指定した StringSearchOptions にカルチャを無視する指定が含まれているか判断します。</summary>
		public static bool CultureInvariant(this StringSearchOptions option) {
			// A CultureInvariant bit is also part of the regex mask, so this reader and
			// RegexOption().CultureInvariant() report the same state.
			return ((option & StringSearchOptions.CultureInvariant) != 0);
		}

		/// <summary>指定した StringSearchOptions に正規表現を使用する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions UseRegex(this StringSearchOptions option, bool changeValue) {
			// Clear-then-set like the other setters. UseRegex lies outside the regex mask, so a
			// later RegexOption replace leaves it intact.
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.UseRegex | (changeValue ? (int)StringSearchOptions.UseRegex : 0));
		}

		/// <summary>指定した StringSearchOptions に逐次行処理を使用する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions EachLine(this StringSearchOptions option, bool changeValue) {
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.EachLine | (changeValue ? (int)StringSearchOptions.EachLine : 0));
		}

		/// <summary>指定した StringSearchOptions に単語として処理する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions AsWord(this StringSearchOptions option, bool changeValue) {
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.AsWord | (changeValue ? (int)StringSearchOptions.AsWord : 0));
		}

		/// <summary>指定した StringSearchOptions の前から探索する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions Forward(this StringSearchOptions option, bool changeValue) {
			// The argument is inverted: Forward(true) clears RightToLeft, and Forward(false) sets
			// it. This matches RightToLeft(option, !changeValue).
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.RightToLeft | (changeValue ? 0 : (int)StringSearchOptions.RightToLeft));
		}

		/// <summary>指定した StringSearchOptions に大文字/小文字を区別しない指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions IgnoreCase(this StringSearchOptions option, bool changeValue) {
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.IgnoreCase | (changeValue ? (int)StringSearchOptions.IgnoreCase : 0));
		}

		/// <summary>指定した StringSearchOptions に複数行モードの指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions Multiline(this StringSearchOptions option, bool changeValue) {
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.Multiline | (changeValue ? (int)StringSearchOptions.Multiline : 0));
		}

		/// <summary>指定した StringSearchOptions に明示的なキャプチャの指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions ExplicitCapture(this StringSearchOptions option, bool changeValue) {
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.ExplicitCapture | (changeValue ? (int)StringSearchOptions.ExplicitCapture : 0));
		}

		/// <summary>指定した StringSearchOptions にコンパイル済みの指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions Compiled(this StringSearchOptions option, bool changeValue) {
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.Compiled | (changeValue ? (int)StringSearchOptions.Compiled : 0));
		}

		/// <summary>指定した StringSearchOptions に単一行モードの指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions Singleline(this StringSearchOptions option, bool changeValue) {
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.Singleline | (changeValue ? (int)StringSearchOptions.Singleline : 0));
		}

		/// <summary>指定した StringSearchOptions にドキュメント外の空白を無視する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions IgnorePatternWhitespace(this StringSearchOptions option, bool changeValue) {
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.IgnorePatternWhitespace | (changeValue ? (int)StringSearchOptions.IgnorePatternWhitespace : 0));
		}

		/// <summary>指定した StringSearchOptions に左から右ではなく右から左に探索する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions RightToLeft(this StringSearchOptions option, bool changeValue) {
			// Writes the same bit as Forward(option, bool) with the opposite sense. Calling both
			// in a row leaves the result of the last call.
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.RightToLeft | (changeValue ? (int)StringSearchOptions.RightToLeft : 0));
		}

		/// <summary>指定した StringSearchOptions に日本語対応ではなく ECMAScript を準拠する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions ECMAScript(this StringSearchOptions option, bool changeValue) {
			// Clear-then-set on the ECMAScript bit. It is part of the regex mask, so
			// RegexOption(option, value) also overwrites it.
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.ECMAScript | (changeValue ? (int)StringSearchOptions.ECMAScript : 0));
		}

		/// <summary>指定した StringSearchOptions にカルチャを無視する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static StringSearchOptions CultureInvariant(this StringSearchOptions option, bool changeValue) {
			// Because CultureInvariant is in the regex mask, a later RegexOption replace overrides
			// what this setter wrote.
			return (StringSearchOptions)((int)option & ~ (int)StringSearchOptions.CultureInvariant | (changeValue ? (int)StringSearchOptions.CultureInvariant : 0));
		}
		#endregion

		#region System.Text.RegularExpressions.RegexOptions



		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に左から右に探索することを表すフラグが含まれていないか判断します。</summary>
		public static bool Forward(this RegexOptions option) {
			// The same inverted reading as the StringSearchOptions Forward, applied to the
			// framework enum directly. RegexOptions.None therefore reports true.
			return ((option & RegexOptions.RightToLeft) == 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に大文字/小文字を区別しない指定が含まれているか判断します。</summary>
		public static bool IgnoreCase(this RegexOptions option) {
			// Tests the framework's own IgnoreCase bit. Used together with RegexOption(), it reads
			// the flag a StringSearchOptions value would pass to a Regex.
			return ((option & RegexOptions.IgnoreCase) != 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に複数行モードの指定が含まれているか判断します。</summary>
		public static bool Multiline(this RegexOptions option) {
			return ((option & RegexOptions.Multiline) != 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に明示的なキャプチャの指定が含まれているか判断します。</summary>
		public static bool ExplicitCapture(this RegexOptions option) {
			return ((option & RegexOptions.ExplicitCapture) != 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions にコンパイル済みの指定が含まれているか判断します。</summary>
		public static bool Compiled(this RegexOptions option) {
			return ((option & RegexOptions.Compiled) != 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions や単一行モードの指定が含まれているか判断します。</summary>
		public static bool Singleline(this RegexOptions option) {
			// Tests Singleline only, whatever the "や" in its summary suggests.
			return ((option & RegexOptions.Singleline) != 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions にドキュメント外の空白を無視する指定が含まれているか判断します。</summary>
		public static bool IgnorePatternWhitespace(this RegexOptions option) {
			return ((option & RegexOptions.IgnorePatternWhitespace) != 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に左から右ではなく右から左に探索する指定が含まれているか判断します。</summary>
		public static bool RightToLeft(this RegexOptions option) {
			// The complement of Forward(RegexOptions) for every input.
			return ((option & RegexOptions.RightToLeft) != 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に日本語対応ではなく ECMAScript を準拠する指定が含まれているか判断します。</summary>
		public static bool ECMAScript(this RegexOptions option) {
			return ((option & RegexOptions.ECMAScript) != 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions にカルチャを無視する指定が含まれているか判断します。</summary>
		public static bool CultureInvariant(this RegexOptions option) {
			return ((option & RegexOptions.CultureInvariant) != 0);
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions の左から右に探索する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions Forward(this RegexOptions option, bool changeValue) {
			// Forward(option, true) clears RegexOptions.RightToLeft and Forward(option, false)
			// sets it. Other RegexOptions bits are kept as given, including any outside
			// CheckRegexMask.
			return (RegexOptions)((int)option & ~ (int)RegexOptions.RightToLeft | (changeValue ? 0 : (int)RegexOptions.RightToLeft));
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に大文字/小文字を区別しない指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions IgnoreCase(this RegexOptions option, bool changeValue) {
			// Works on the int values, then casts back to RegexOptions. Bits other than IgnoreCase
			// pass through unchanged.
			return (RegexOptions)((int)option & ~ (int)RegexOptions.IgnoreCase | (changeValue ? (int)RegexOptions.IgnoreCase : 0));
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に複数行モードの指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions Multiline(this RegexOptions option, bool changeValue) {
			return (RegexOptions)((int)option & ~ (int)RegexOptions.Multiline | (changeValue ? (int)RegexOptions.Multiline : 0));
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に明示的なキャプチャの指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions ExplicitCapture(this RegexOptions option, bool changeValue) {
			return (RegexOptions)((int)option & ~ (int)RegexOptions.ExplicitCapture | (changeValue ? (int)RegexOptions.ExplicitCapture : 0));
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions にコンパイル済みの指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions Compiled(this RegexOptions option, bool changeValue) {
			return (RegexOptions)((int)option & ~ (int)RegexOptions.Compiled | (changeValue ? (int)RegexOptions.Compiled : 0));
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に単一行モードの指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions Singleline(this RegexOptions option, bool changeValue) {
			return (RegexOptions)((int)option & ~ (int)RegexOptions.Singleline | (changeValue ? (int)RegexOptions.Singleline : 0));
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions にドキュメント外の空白を無視する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions IgnorePatternWhitespace(this RegexOptions option, bool changeValue) {
			return (RegexOptions)((int)option & ~ (int)RegexOptions.IgnorePatternWhitespace | (changeValue ? (int)RegexOptions.IgnorePatternWhitespace : 0));
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に左から右ではなく右から左に探索する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions RightToLeft(this RegexOptions option, bool changeValue) {
			// Writes the bit read by both RightToLeft and Forward, with the direct sense.
			return (RegexOptions)((int)option & ~ (int)RegexOptions.RightToLeft | (changeValue ? (int)RegexOptions.RightToLeft : 0));
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions に日本語対応ではなく ECMAScript を準拠する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions ECMAScript(this RegexOptions option, bool changeValue) {
			return (RegexOptions)((int)option & ~ (int)RegexOptions.ECMAScript | (changeValue ? (int)RegexOptions.ECMAScript : 0));
		}

		/// <summary>指定した System.Text.RegularExpressions.RegexOptions にカルチャを無視する指定を置換え可能であるなら、置き換えて返します。</summary>
		public static RegexOptions CultureInvariant(this RegexOptions option, bool changeValue) {
			// Clear-then-set on the framework flag, giving a copy that can go straight into a
			// Regex constructor.
			return (RegexOptions)((int)option & ~ (int)RegexOptions.CultureInvariant | (changeValue ? (int)RegexOptions.CultureInvariant : 0));
		}
		#endregion

		#region SubstringsEditOptions



		/// <summary>指定した StringEditOptions に正規表現タグを使用する指定が含まれているか判断します。</summary>
		public static bool UseTagRegex(this StringEditOptions option) {
			// Any set bit of UseTagRegex makes this true, and 0 gives false for every reader in
			// this group.
			return ((option & StringEditOptions.UseTagRegex) != 0);
		}

		/// <summary>指定した StringEditOptions に大文字小文字の置換えタグを使用する指定が含まれているか判断します。</summary>
		public static bool UseTagUpperLower(this StringEditOptions option) {
			return ((option & StringEditOptions.UseTagUpperLower) != 0);
		}

		/// <summary>指定した StringEditOptions に検索タグを使用する指定が含まれているか判断します。</summary>
		public static bool UseTagSearch(this StringEditOptions option) {
			// UseTagSearch has a reader only. To change it, callers must combine the enum values
			// themselves.
			return ((option & StringEditOptions.UseTagSearch) != 0);
		}

		/// <summary>指定した StringEditOptions にテキストタグを使用する指定が含まれているか判断します。</summary>
		public static bool UseTagText(this StringEditOptions option) {
			return ((option & StringEditOptions.UseTagText) != 0);
		}

		/// <summary>指定した StringEditOptions に数値表現の置換えタグを使用する指定が含まれているか判断します。</summary>
		public static bool UseTagNumber(this StringEditOptions option) {
			return ((option & StringEditOptions.UseTagNumber) != 0);
		}

		/// <summary>指定した StringEditOptions に行数を保持する指定が含まれているか判断します。</summary>
		public static bool KeepNumberOfLine(this StringEditOptions option) {
			// Tests KeepNumberOfLine independently of the tag flags. Turning every UseTag flag off
			// leaves it as it was.
			return ((option & StringEditOptions.KeepNumberOfLine) != 0);
		}

		/// <summary>指定した StringEditOptions の正規表現タグを使用する指定を置き換えて返します。</summary>
		public static StringEditOptions UseTagRegex(this StringEditOptions option, bool changeValue) {
			// Clear-then-set: false removes UseTagRegex, true adds it, and the other edit flags
			// are kept.
			return (StringEditOptions)((int)option & ~(int)StringEditOptions.UseTagRegex | (changeValue ? (int)StringEditOptions.UseTagRegex : 0));
		}

		/// <summary>指定した StringEditOptions の大文字小文字の置換えタグを使用する指定を置き換えて返します。</summary>
		public static StringEditOptions UseTagUpperLower(this StringEditOptions option, bool changeValue) {
			// Changes only UseTagUpperLower. The tag flags are independent bits here, so enabling
			// one does not disable another.
			return (StringEditOptions)((int)option & ~(int)StringEditOptions.UseTagUpperLower | (changeValue ? (int)StringEditOptions.UseTagUpperLower : 0));
		}

		/// <summary>指定した StringEditOptions のテキストタグを使用する指定を置き換えて返します。</summary>
		public static StringEditOptions UseTagText(this StringEditOptions option, bool changeValue) {
			return (StringEditOptions)((int)option & ~(int)StringEditOptions.UseTagText | (changeValue ? (int)StringEditOptions.UseTagText : 0));
		}

		/// <summary>指定した StringEditOptions の数値表現の置換えタグを使用する指定を置き換えて返します。</summary>
		public static StringEditOptions UseTagNumber(this StringEditOptions option, bool changeValue) {
			return (StringEditOptions)((int)option & ~(int)StringEditOptions.UseTagNumber | (changeValue ? (int)StringEditOptions.UseTagNumber : 0));
		}

		/// <summary>指定した StringEditOptions の行数を保持する指定を置き換えて返します。</summary>
		public static StringEditOptions KeepNumberOfLine(this StringEditOptions option, bool changeValue) {
			// Replaces KeepNumberOfLine and leaves the tag flags as they were.
			return (StringEditOptions)((int)option & ~(int)StringEditOptions.KeepNumberOfLine | (changeValue ? (int)StringEditOptions.KeepNumberOfLine : 0));
		}

		#endregion

		#region StringSplitAdditionalOptions

		/// <summary>StringSplitAdditionalOptions が区切り文字関連の情報だけ含んだ値を返します。</summary>
		public static StringSplitAdditionalOptions SeparatorOption(this StringSplitAdditionalOptions option) {
			// Returns WithSeparator or 0 and hides RemoveEmptyEntries.
			return option & CheckSeparatorMask;
		}

		/// <summary>指定した StringSplitAdditionalOptions の区切り文字関連に該当するビットを置き換えて返します。</summary>
		public static StringSplitAdditionalOptions SeparatorOption(this StringSplitAdditionalOptions option, StringSplitAdditionalOptions changeValue) {
			// changeValue is masked first, so passing a value that also holds RemoveEmptyEntries
			// does not change that flag. Only the bool overload of RemoveEmptyEntries does that.
			return (option & ~CheckSeparatorMask) | (changeValue & CheckSeparatorMask);
		}

		/// <summary>指定した StringSplitAdditionalOptions が空の要素を省略する処理モードを指定するフラグを含むか判断します。</summary>
		public static bool RemoveEmptyEntries(this StringSplitAdditionalOptions option) {
			// Tests RemoveEmptyEntries on its own. The separator group from SeparatorOption does
			// not include it.
			return ((option & StringSplitAdditionalOptions.RemoveEmptyEntries) != 0);
		}

		/// <summary>指定した StringSplitAdditionalOptions の空の要素を省略する処理モードを指定するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringSplitAdditionalOptions RemoveEmptyEntries(this StringSplitAdditionalOptions option, bool changeValue) {
			// Clear-then-set. WithSeparator lies outside the bit being written, so it is kept.
			return (StringSplitAdditionalOptions)((int)option & ~ (int)StringSplitAdditionalOptions.RemoveEmptyEntries | (changeValue ? (int)StringSplitAdditionalOptions.RemoveEmptyEntries : 0));
		}

		#endregion

		#region StringCompareOptions

		/// <summary>要素の分割位置の候補を抽出して返します。</summary>
		public static StringCompareOptions DivideMode(this StringCompareOptions option) {
			// Uses the composite AllDivideMode member as the mask with enum operators directly,
			// with no int casts. A result of 0 means no division point is selected.
			return option & StringCompareOptions.AllDivideMode;
		}

		/// <summary>語句を比較するのに使用するスキームを抽出して返します。</summary>
		public static StringCompareOptions PhraseCompareMode(this StringCompareOptions option) {
			// Masks with AllPhraseCompareMode, so the result holds only the phrase-scheme bits
			// such as IgnoreHeadPhrase or IgnoreTailPhrase when these fall inside that member.
			return option & StringCompareOptions.AllPhraseCompareMode;
		}

		/// <summary>比較時に無視する文字の種類を抽出して返します。</summary>
		public static StringCompareOptions LetterIgnoreMode(this StringCompareOptions option) {
			// Masks with AllLetterIgnoreMode. A result of 0 means no letter kind is ignored.
			return option & StringCompareOptions.AllLetterIgnoreMode;
		}

		/// <summary>語句を比較するのに追加で使用するスキームを抽出して返します。</summary>
		public static StringCompareOptions WordCompareMode(this StringCompareOptions option) {
			// The mask is the single CompoundWordContains member, so the result is that member or
			// 0.
			return option & StringCompareOptions.CompoundWordContains;
		}

		/// <summary>要素の分割位置の候補を置き換えて返します。</summary>
		public static StringCompareOptions DivideMode(this StringCompareOptions option, StringCompareOptions changeValue) {
			// Bits inside AllDivideMode come only from changeValue, and the others only from
			// option. DivideMode(option, 0) clears every division point and leaves the ignore and
			// phrase settings untouched.
			return (option & ~StringCompareOptions.AllDivideMode) | (changeValue & StringCompareOptions.AllDivideMode);
		}

		/// <summary>語句を比較するのに使用するスキームを置き換えて返します。</summary>
		public static StringCompareOptions PhraseCompareMode(this StringCompareOptions option, StringCompareOptions changeValue) {
			// Same replace rule for the phrase group. Bits of changeValue outside
			// AllPhraseCompareMode are discarded.
			return (option & ~StringCompareOptions.AllPhraseCompareMode) | (changeValue & StringCompareOptions.AllPhraseCompareMode);
		}

		/// <summary>比較時に無視する文字の種類を置き換えて返します。</summary>
		public static StringCompareOptions LetterIgnoreMode(this StringCompareOptions option, StringCompareOptions changeValue) {
			// Replaces the whole letter-ignore group at once. To add one kind, pass the current
			// LetterIgnoreMode() ORed with the new one.
			return (option & ~StringCompareOptions.AllLetterIgnoreMode) | (changeValue & StringCompareOptions.AllLetterIgnoreMode);
		}

		/// <summary>語句を比較するのに追加で使用するスキームを置き換えて返します。</summary>
		public static StringCompareOptions WordCompareMode(this StringCompareOptions option, StringCompareOptions changeValue) {
			// Writes only CompoundWordContains and discards every other bit of changeValue.
			return (option & ~StringCompareOptions.CompoundWordContains) | (changeValue & StringCompareOptions.CompoundWordContains);
		}

		/// <summary>StringCompareOptions に比較結果が一致しないフラグが含まれているか判断します。</summary>
		public static bool CompareResultDifferent(this StringCompareOptions option) {
			// Tests the Different flag, which the same enum uses to report a comparison result
			// rather than to set up a comparison.
			return ((option & StringCompareOptions.Different) != 0);
		}

		/// <summary>StringCompareOptions に文字列が不正なフラグが含まれているか判断します。</summary>
		public static bool InvalidString(this StringCompareOptions option) {
			// Reports the InvalidString result flag. Its setter below lets that flag be set or
			// cleared on a copy.
			return ((option & StringCompareOptions.InvalidString) != 0);
		}

		/// <summary>StringCompareOptions に空白の前で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideBeforeSpace(this StringCompareOptions option) {
			// Each Divide reader tests one bit. More than one can be true, since the DivideMode
			// group is a set of candidate positions, not a single choice.
			return ((option & StringCompareOptions.DivideBeforeSpace) != 0);
		}

		/// <summary>StringCompareOptions に空白の後で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideAfterSpace(this StringCompareOptions option) {
			return ((option & StringCompareOptions.DivideAfterSpace) != 0);
		}

		/// <summary>StringCompareOptions に区切り文字の前で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideBeforeSeparator(this StringCompareOptions option) {
			return ((option & StringCompareOptions.DivideBeforeSeparator) != 0);
		}

		/// <summary>StringCompareOptions に区切り文字の後で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideAfterSeparator(this StringCompareOptions option) {
			return ((option & StringCompareOptions.DivideAfterSeparator) != 0);
		}

		/// <summary>StringCompareOptions に記号の前で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideBeforeSymbol(this StringCompareOptions option) {
			return ((option & StringCompareOptions.DivideBeforeSymbol) != 0);
		}

		/// <summary>StringCompareOptions に記号の後で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideAfterSymbol(this StringCompareOptions option) {
			return ((option & StringCompareOptions.DivideAfterSymbol) != 0);
		}

		/// <summary>StringCompareOptions に数値の前で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideBeforeNumber(this StringCompareOptions option) {
			return ((option & StringCompareOptions.DivideBeforeNumber) != 0);
		}

		/// <summary>StringCompareOptions に数値の後で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideAfterNumber(this StringCompareOptions option) {
			return ((option & StringCompareOptions.DivideAfterNumber) != 0);
		}

		/// <summary>StringCompareOptions にパスカルケースを用いた複合語を文字種別の変化で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideBeforePascalWord(this StringCompareOptions option) {
			// Tests DivideBeforePascalWord on its own. DivideBeforeBigLetter below is a separate
			// flag and is read independently.
			return ((option & StringCompareOptions.DivideBeforePascalWord) != 0);
		}

		/// <summary>StringCompareOptions に大文字を用いた複合語を文字種別の変化で分割するフラグが含まれているか判断します。</summary>
		public static bool DivideBeforeBigLetter(this StringCompareOptions option) {
			return ((option & StringCompareOptions.DivideBeforeBigLetter) != 0);
		}

		/// <summary>StringCompareOptions に括弧で囲われた区間を無視するフラグが含まれているか判断します。</summary>
		public static bool IgnoreParenthesisBlock(this StringCompareOptions option) {
			return ((option & StringCompareOptions.IgnoreParenthesisBlock) != 0);
		}

		/// <summary>StringCompareOptions に文頭から比較するフラグではなく文末から比較するフラグが含まれているか判断します。</summary>
		public static bool IgnoreTailPhrase(this StringCompareOptions option) {
			// Tests the IgnoreTailPhrase bit only. IgnoreHeadPhrase is a separate flag, and
			// nothing here stops both from being set.
			return ((option & StringCompareOptions.IgnoreTailPhrase) != 0);
		}

		/// <summary>StringCompareOptions に文末から比較するフラグではなく文頭から比較するフラグが含まれているか判断します。</summary>
		public static bool IgnoreHeadPhrase(this StringCompareOptions option) {
			return ((option & StringCompareOptions.IgnoreHeadPhrase) != 0);
		}

		/// <summary>StringCompareOptions に語句を無視せずに比較するフラグではなく語句間をまたいで比較するフラグが含まれているか判断します。</summary>
		public static bool IgnoreIntervalWords(this StringCompareOptions option) {
			// Tests the IgnoreIntervalWords bit directly. The "ではなく" in the summary describes no
			// second flag in this code.
			return ((option & StringCompareOptions.IgnoreIntervalWords) != 0);
		}

		/// <summary>StringCompareOptions に語句の位置に関係なく比較するフラグが含まれているか判断します。</summary>
		public static bool IgnoreWordsOrder(this StringCompareOptions option) {
			return ((option & StringCompareOptions.IgnoreWordsOrder) != 0);
		}

		/// <summary>StringCompareOptions に大文字小文字を無視するフラグが含まれているか判断します。</summary>
		public static bool IgnoreCase(this StringCompareOptions option) {
			// The StringCompareOptions overload. It tests this enum's own IgnoreCase member, not
			// the StringSearchOptions or RegexOptions one of the same name.
			return ((option & StringCompareOptions.IgnoreCase) != 0);
		}

		/// <summary>StringCompareOptions に空白を無視するフラグが含まれているか判断します。</summary>
		public static bool IgnoreSpace(this StringCompareOptions option) {
			return ((option & StringCompareOptions.IgnoreSpace) != 0);
		}

		/// <summary>StringCompareOptions に区切り文字を無視するフラグが含まれているか判断します。</summary>
		public static bool IgnoreSeparator(this StringCompareOptions option) {
			return ((option & StringCompareOptions.IgnoreSeparator) != 0);
		}

		/// <summary>StringCompareOptions に記号を無視するフラグが含まれているか判断します。</summary>
		public static bool IgnoreSymbol(this StringCompareOptions option) {
			return ((option & StringCompareOptions.IgnoreSymbol) != 0);
		}

		/// <summary>StringCompareOptions に数値を無視するフラグが含まれているか判断します。</summary>
		public static bool IgnoreNumber(this StringCompareOptions option) {
			return ((option & StringCompareOptions.IgnoreNumber) != 0);
		}

		/// <summary>StringCompareOptions に単語の末尾を無視するフラグが含まれているか判断します。</summary>
		public static bool IgnoreTailLetters(this StringCompareOptions option) {
			// Tests IgnoreTailLetters independently of IgnoreHeadLetters. Both can be set
			// together.
			return ((option & StringCompareOptions.IgnoreTailLetters) != 0);
		}

		/// <summary>StringCompareOptions に単語の先頭を無視するフラグが含まれているか判断します。</summary>
		public static bool IgnoreHeadLetters(this StringCompareOptions option) {
			return ((option & StringCompareOptions.IgnoreHeadLetters) != 0);
		}

		/// <summary>StringCompareOptions に文字列が不正フラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions InvalidString(this StringCompareOptions option, bool changeValue) {
			// Clear-then-set on the InvalidString flag, so a copy can be marked or unmarked
			// without touching the mode groups.
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.InvalidString | (changeValue ? (int)StringCompareOptions.InvalidString : 0));
		}

		/// <summary>StringCompareOptions に空白の前で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideBeforeSpace(this StringCompareOptions option, bool changeValue) {
			// Changes only DivideBeforeSpace. The value DivideMode() returns changes accordingly
			// when that bit lies inside AllDivideMode.
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideBeforeSpace | (changeValue ? (int)StringCompareOptions.DivideBeforeSpace : 0));
		}

		/// <summary>StringCompareOptions に空白の後で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideAfterSpace(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideAfterSpace | (changeValue ? (int)StringCompareOptions.DivideAfterSpace : 0));
		}

		/// <summary>StringCompareOptions に記号の前で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideBeforeSymbol(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideBeforeSymbol | (changeValue ? (int)StringCompareOptions.DivideBeforeSymbol : 0));
		}

		/// <summary>StringCompareOptions に記号の後で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideAfterSymbol(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideAfterSymbol | (changeValue ? (int)StringCompareOptions.DivideAfterSymbol : 0));
		}

		/// <summary>StringCompareOptions に数値の前で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideBeforeNumber(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideBeforeNumber | (changeValue ? (int)StringCompareOptions.DivideBeforeNumber : 0));
		}

		/// <summary>StringCompareOptions に数値の後で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideAfterNumber(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideAfterNumber | (changeValue ? (int)StringCompareOptions.DivideAfterNumber : 0));
		}

		/// <summary>StringCompareOptions に区切り文字の前で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideBeforeSeparator(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideBeforeSeparator | (changeValue ? (int)StringCompareOptions.DivideBeforeSeparator : 0));
		}

		/// <summary>StringCompareOptions に区切り文字の後で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideAfterSeparator(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideAfterSeparator | (changeValue ? (int)StringCompareOptions.DivideAfterSeparator : 0));
		}

		/// <summary>StringCompareOptions に文字種別の変化で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideBeforePascalWord(this StringCompareOptions option, bool changeValue) {
			// Writes DivideBeforePascalWord only. DivideBeforeBigLetter has its own setter and is
			// not affected.
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideBeforePascalWord | (changeValue ? (int)StringCompareOptions.DivideBeforePascalWord : 0));
		}

		/// <summary>StringCompareOptions に大文字で分割するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions DivideBeforeBigLetter(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.DivideBeforeBigLetter | (changeValue ? (int)StringCompareOptions.DivideBeforeBigLetter : 0));
		}

		/// <summary>StringCompareOptions に括弧で囲われた区間を無視するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreParenthesisBlock(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreParenthesisBlock | (changeValue ? (int)StringCompareOptions.IgnoreParenthesisBlock : 0));
		}

		/// <summary>StringCompareOptions に文末から比較するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreTailPhrase(this StringCompareOptions option, bool changeValue) {
			// Sets or clears IgnoreTailPhrase. IgnoreHeadPhrase is not cleared when this one is
			// set.
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreTailPhrase | (changeValue ? (int)StringCompareOptions.IgnoreTailPhrase : 0));
		}

		/// <summary>StringCompareOptions に文頭から比較するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreHeadPhrase(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreHeadPhrase | (changeValue ? (int)StringCompareOptions.IgnoreHeadPhrase : 0));
		}

		/// <summary>StringCompareOptions に語句間をまたいで比較するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreIntervalWords(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreIntervalWords | (changeValue ? (int)StringCompareOptions.IgnoreIntervalWords : 0));
		}

		/// <summary>StringCompareOptions に語句の位置に関係なく比較するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreWordsOrder(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreWordsOrder | (changeValue ? (int)StringCompareOptions.IgnoreWordsOrder : 0));
		}

		/// <summary>StringCompareOptions に大文字小文字を無視するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreCase(this StringCompareOptions option, bool changeValue) {
			// Writes the comparison IgnoreCase bit and leaves every divide, phrase and other
			// ignore flag as it was.
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreCase | (changeValue ? (int)StringCompareOptions.IgnoreCase : 0));
		}

		/// <summary>StringCompareOptions に空白を無視するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreSpace(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreSpace | (changeValue ? (int)StringCompareOptions.IgnoreSpace : 0));
		}

		/// <summary>StringCompareOptions に区切り文字を無視するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreSeparator(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreSeparator | (changeValue ? (int)StringCompareOptions.IgnoreSeparator : 0));
		}

		/// <summary>StringCompareOptions に記号を無視するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreSymbol(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreSymbol | (changeValue ? (int)StringCompareOptions.IgnoreSymbol : 0));
		}

		/// <summary>StringCompareOptions に数値を無視するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreNumber(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreNumber | (changeValue ? (int)StringCompareOptions.IgnoreNumber : 0));
		}

		/// <summary>StringCompareOptions に単語の末尾を無視するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreTailLetters(this StringCompareOptions option, bool changeValue) {
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreTailLetters | (changeValue ? (int)StringCompareOptions.IgnoreTailLetters : 0));
		}

		/// <summary>StringCompareOptions に単語の先頭を無視するフラグを置換え可能であるなら、置き換えて返します。</summary>
		public static StringCompareOptions IgnoreHeadLetters(this StringCompareOptions option, bool changeValue) {
			// Clear-then-set on IgnoreHeadLetters, which closes the StringCompareOptions setters.
			return (StringCompareOptions)((int)option & ~ (int)StringCompareOptions.IgnoreHeadLetters | (changeValue ? (int)StringCompareOptions.IgnoreHeadLetters : 0));
		}

		#endregion

		#region ExtendedNumberStyles



		/// <summary>数値変換の書式文字(書式の begin index が指定されていないとき)から、数値形式に対応するあらかじめ用意してある ExtendedNumberStyles を返します。</summary>
		/// <param name="formatChar">数値形式を指定する 1 つの書式文字。 書式文字には "Gg", "Dd", "Ff", "Nn", "Ee", "Cc", "Rr", "Xx", "Bb", "Oo", "Ww", "Vv" があります。</param>
		/// <returns>書式コードに対応する数値形式に対応した ExtendedNumberStyles を返します。 書式文字が小文字の場合は UseLowerChar が付加されます。 該当する書式文字がない場合は ExtendedNumberStyles.None が返されます。</returns>
		public static ExtendedNumberStyles ToFormatStyle(this char formatChar) {
			// Holds the uppercase-mapped preset. The lowercase flag is added only after the
			// switch, so each case stays case-free.
			ExtendedNumberStyles style;
			// char.ToUpper uses the current culture, so 'x' and 'X' reach the same case. Any other
			// character, digits included, falls to the default.
			switch (char.ToUpper(formatChar)) {
				// B, O, W and V select the non-decimal presets whose specifier flags
				// SpecialConvert tests.
				case 'B':
					style = ExtendedNumberStyles.BitNumber;
					break;
				case 'O':
					style = ExtendedNumberStyles.OctNumber;
					break;
				case 'W':
					style = ExtendedNumberStyles.CharWord;
					break;
				case 'V':
					style = ExtendedNumberStyles.CharWord5;
					break;
				// R selects the RoundTrip preset, which the RoundTrip reader below tests.
				case 'R':
					style = ExtendedNumberStyles.RoundTrip;
					break;
				case 'D':
					style = ExtendedNumberStyles.Integer;
					break;
				case 'N':
					style = ExtendedNumberStyles.Number;
					break;
				case 'E':
					style = ExtendedNumberStyles.Exponent;
					break;
				case 'F':
					style = ExtendedNumberStyles.Float;
					break;
				case 'C':
					style = ExtendedNumberStyles.Currency;
					break;
				// X selects the hexadecimal preset, the one DecSpecifier treats as non-decimal
				// through HexSpecifier.
				case 'X':
					style = ExtendedNumberStyles.HexNumber;
					break;
				case 'G':
					style = ExtendedNumberStyles.General;
					break;
				// An unknown character gives None. The lowercase step below is skipped for it, so
				// 'z' also returns plain None.
				default:
					style = ExtendedNumberStyles.None;
					break;
			}
			// UseLowerChar is set only when a preset was found and the input was lowercase. For
			// example, 'x' becomes HexNumber with UseLowerChar, 'X' becomes HexNumber, and 'q'
			// becomes None. Without the None check, 'q' would return UseLowerChar alone, which is
			// not equal to None.
			ExtendedNumberStyles result = style.UseLowerChar(style != ExtendedNumberStyles.None && char.IsLower(formatChar));
			return result;
		}

		/// <summary>絶対値表示であるか判断します。</summary>
		public static bool FormatAbs(this ExtendedNumberStyles style) {
			// True when either strict sign flag is set, or both. A style with neither returns
			// false.
			bool result = (style.SignStricted() || style.UnsignStricted());
			return result;
		}

		/// <summary>数値を 10 進数以外で扱う書式変換単位で、整数部分に一定桁ごとの区切り文字を挿入するか返します。</summary>
		public static bool InsertEachInterval(this ExtendedNumberStyles style) {
			// Requires a non-decimal specifier and AllowThousands. For example, HexSpecifier with
			// AllowThousands gives true, because DecSpecifier is false. AllowThousands alone gives
			// false, because DecSpecifier is true.
			bool result = (!style.DecSpecifier() && style.AllowThousands());
			return result;
		}

		/// <summary>数値変換の書式変換単位に数値を 10 進数で扱う特定形式が無いか返します。</summary>
		public static bool DecSpecifier(this ExtendedNumberStyles style) {
			// True only when HexSpecifier and all four flags in SpecialConvert are clear.
			// OctSpecifier alone makes SpecialConvert true and this false. None gives true.
			bool result = !(style.HexSpecifier() || style.SpecialConvert());
			return result;
		}

		/// <summary>数値変換の書式変換単位に数値を 10 進数以外で扱う特定形式があるか返します。</summary>
		public static bool SpecialConvert(this ExtendedNumberStyles style) {
			// Tests the four non-hex specifiers. HexSpecifier is left out here and is tested
			// separately by DecSpecifier.
			bool result = (style.BitSpecifier() || style.OctSpecifier() || style.CharWordSpecifier() || style.CharWordSpecifier5());
			return result;
		}

		/// <summary>揃えアルゴリズム関連の情報のみ抽出して返します。</summary>
		public static TextAlignment Alignment(this ExtendedNumberStyles option) {
			// Keeps the six CheckAlignMask bits and reinterprets them as TextAlignment without
			// moving them. The TextAlignment ProhibitCut readers then see whatever bits sit at
			// those positions.
			return (TextAlignment)(option & CheckAlignMask);
		}

		/// <summary>ExtendedNumberStyles の揃えアルゴリズムの情報のみを置き換えて返します。</summary>
		public static ExtendedNumberStyles Alignment(this ExtendedNumberStyles option, TextAlignment changeValue) {
			// changeValue is cast to ExtendedNumberStyles before masking, so only its bits at the
			// six alignment positions are kept. AllowLeadingWhite and AllowTrailingWhite are
			// overwritten here even if an earlier Original call set them.
			return (option & ~CheckAlignMask) | ((ExtendedNumberStyles)changeValue & CheckAlignMask);
		}

		/// <summary>.NET Framework に存在する System.Globalization.NumberStyles をそのまま返します。</summary>
		public static NumberStyles Original(this ExtendedNumberStyles option) {
			// Returns the ten mapped bits as NumberStyles. The extra members, such as
			// BitSpecifier, RoundTrip and UseLowerChar, are stripped when they lie outside the
			// mask.
			return (NumberStyles)(option & CheckOriginalMask);
		}
		/// <summary>指定した System.Globalization.NumberStyles に対応する .NET Framework に存在する System.Globalization.NumberStyles の情報のみを置き換えて返します。</summary>
		public static ExtendedNumberStyles Original(this ExtendedNumberStyles option, NumberStyles changeValue) {
			// NumberStyles bits outside CheckOriginalMask are discarded. Since the mask overlaps
			// the sign-mode, specifier and alignment masks, this call also rewrites LeadingSign,
			// TrailingSign, Parentheses, HexSpecifier and the two white-space flags.
			return (option & ~CheckOriginalMask) | ((ExtendedNumberStyles)changeValue & CheckOriginalMask);
		}

		/// <summary>符号の扱いに関するオプションのみを返します。</summary>
		public static ExtendedNumberStyles SignMode(this ExtendedNumberStyles option) {
			// Returns the five sign flags as an ExtendedNumberStyles value, so it can be passed
			// back to the replacing overload as it is.
			return option & CheckSignModeMask;
		}

		/// <summary>符号の扱いに関するオプションのみを指定した値に置き換えて返します。</summary>
		public static ExtendedNumberStyles SignMode(this ExtendedNumberStyles option, ExtendedNumberStyles changeValue) {
			// Replaces all five sign flags together. For example, SignMode(style,
			// ExtendedNumberStyles.LeadingSign) clears TrailingSign, Parentheses and both strict
			// flags.
			return (option & ~CheckSignModeMask) | (changeValue & CheckSignModeMask);
		}

		/// <summary>変換の種類を指定するオプションのみを返します。</summary>
		public static ExtendedNumberStyles Specifier(this ExtendedNumberStyles option) {
			// The result is 0 exactly when DecSpecifier is true, since both test the same five
			// flags.
			return (option & CheckSpecifierMask);
		}

		/// <summary>変換の種類を指定するオプションのみを指定した値に置き換えて返します。</summary>
		public static ExtendedNumberStyles Specifier(this ExtendedNumberStyles option, ExtendedNumberStyles changeValue) {
			// Replaces the whole specifier group. Passing BitSpecifier drops a HexSpecifier that
			// was set, so only one specifier remains when a single member is passed.
			return (option & ~CheckSpecifierMask) | (changeValue & CheckSpecifierMask);
		}

		/// <summary>数値の前に空白文字が存在することを許可するか判断します。</summary>
		public static bool AllowLeadingWhite(this ExtendedNumberStyles option) {
			// This bit is in both CheckAlignMask and CheckOriginalMask, so Alignment(style, value)
			// and Original(style, value) can each change what this reads.
			return ((option & ExtendedNumberStyles.AllowLeadingWhite) != 0);
		}

		/// <summary>数値の後に行の先頭からで連続する空白文字のみ存在することを許可するか判断します。</summary>
		public static bool AllowTrailingWhite(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowTrailingWhite) != 0);
		}

		/// <summary>数値に前に符号が付いても許可するか判断します。</summary>
		public static bool LeadingSign(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.LeadingSign) != 0);
		}

		/// <summary>数値に後ろに符号が付いても許可するか判断します。</summary>
		public static bool TrailingSign(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.TrailingSign) != 0);
		}

		/// <summary>数値にかっこが付いても許可するか判断します。</summary>
		public static bool Parentheses(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.Parentheses) != 0);
		}

		/// <summary>数値に小数点記号があっても許可するか判断します。</summary>
		public static bool AllowDecimalPoint(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowDecimalPoint) != 0);
		}

		/// <summary>数値に桁区切り記号があっても許可するか判断します。</summary>
		public static bool AllowThousands(this ExtendedNumberStyles option) {
			// InsertEachInterval also reads this bit. It takes effect there only together with a
			// non-decimal specifier.
			return ((option & ExtendedNumberStyles.AllowThousands) != 0);
		}

		/// <summary>数値が指数表記であっても許可するか判断します。</summary>
		public static bool AllowExponent(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowExponent) != 0);
		}

		/// <summary>数値に通貨記号があっても許可するか判断します。</summary>
		public static bool AllowCurrencySymbol(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowCurrencySymbol) != 0);
		}

		/// <summary>解釈する観点で数値の全体は不完全でも前の方から切り出していく解釈をしないか判断します。</summary>
		public static bool ProhibitCutHead(this ExtendedNumberStyles option) {
			// The same-named TextAlignment member is tested by the TextAlignment overload below.
			// This one tests the ExtendedNumberStyles bit inside CheckAlignMask.
			return ((option & ExtendedNumberStyles.ProhibitCutHead) != 0);
		}

		/// <summary>解釈する観点で数値の全体は不完全でも後ろの方から切り出していく解釈をしないか判断します。</summary>
		public static bool ProhibitCutTail(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.ProhibitCutTail) != 0);
		}

		/// <summary>表示する観点で指数表記が必要な場合において、指数に先行する 0 を除去しても指数表記を許可するか判断します。</summary>
		public static bool AllowCutExponentLeadingZero(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowCutExponentLeadingZero) != 0);
		}

		/// <summary>数値は 16 進表記で表現されているか判断します。</summary>
		public static bool HexSpecifier(this ExtendedNumberStyles option) {
			// Counts as non-decimal for DecSpecifier but is not part of SpecialConvert, so hex
			// takes its own branch between the two.
			return ((option & ExtendedNumberStyles.HexSpecifier) != 0);
		}

		/// <summary>符号付き実数値で整数部分が 0 である場合、ドットで始まる表現やドットを含まない表現も許可するか判断します。</summary>
		public static bool AllowLeadingZero(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowLeadingZero) != 0);
		}

		/// <summary>数値の前に行の先頭から区切り文字を含む空白文字があることを許可するか判断します。</summary>
		public static bool AllowLeadingLine(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowLeadingLine) != 0);
		}

		/// <summary>数値の後に行の末尾から区切り文字を含む空白文字があることを許可するか判断します。</summary>
		public static bool AllowTrailingLine(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowTrailingLine) != 0);
		}

		/// <summary>表示する観点で割合表記でない場合、数値をパーセントや千分率にした表現か判断します。</summary>
		public static bool AllowPercentSymbol(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowPercentSymbol) != 0);
		}

		/// <summary>表示する観点で 16 進数の接頭辞を使用するか判断します。</summary>
		public static bool AllowHexPrefix(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.AllowHexPrefix) != 0);
		}

		/// <summary>数値の書式文字として、2進数を使用するか判断します。</summary>
		public static bool BitSpecifier(this ExtendedNumberStyles option) {
			// One of the four flags SpecialConvert ORs together. Setting it makes DecSpecifier
			// false.
			return ((option & ExtendedNumberStyles.BitSpecifier) != 0);
		}

		/// <summary>数値の書式文字として、8進数を使用するか判断します。</summary>
		public static bool OctSpecifier(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.OctSpecifier) != 0);
		}

		/// <summary>数値の書式文字として、4桁ごと2文字UTF-8文字エンコードを使用するか判断します。</summary>
		public static bool CharWordSpecifier(this ExtendedNumberStyles option) {
			// Another SpecialConvert flag, so it also turns DecSpecifier false and lets
			// InsertEachInterval react to AllowThousands.
			return ((option & ExtendedNumberStyles.CharWordSpecifier) != 0);
		}

		/// <summary>数値の書式文字として、5桁ごと3文字UTF-8文字エンコードを使用するか判断します。</summary>
		public static bool CharWordSpecifier5(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.CharWordSpecifier5) != 0);
		}

		/// <summary>符号付きの値とみなして解釈するか判断します。</summary>
		public static bool SignStricted(this ExtendedNumberStyles option) {
			// Half of the FormatAbs test. Either this or UnsignStricted alone makes FormatAbs
			// true.
			return ((option & ExtendedNumberStyles.SignStricted) != 0);
		}

		/// <summary>符号付きの値とみなさずに解釈するか判断します。</summary>
		public static bool UnsignStricted(this ExtendedNumberStyles option) {
			return ((option & ExtendedNumberStyles.UnsignStricted) != 0);
		}

		/// <summary>結果を小文字で返すか判断します。</summary>
		public static bool UseLowerChar(this ExtendedNumberStyles option) {
			// ToFormatStyle sets this flag for lowercase format characters that match a preset.
			return ((option & ExtendedNumberStyles.UseLowerChar) != 0);
		}

		/// <summary>Single型や Double型で意味のある情報まで保存するか判断します。</summary>
		public static bool RoundTrip(this ExtendedNumberStyles option) {
			// Tests the flag that the 'R' case of ToFormatStyle selects.
			return ((option & ExtendedNumberStyles.RoundTrip) != 0);
		}

		/// <summary>数値の前に空白文字が存在することを許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowLeadingWhite(this ExtendedNumberStyles option, bool changeValue) {
			// The ExtendedNumberStyles setters follow the same clear-then-set order through int
			// casts. False removes the bit, true adds it, and every other flag is kept.
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowLeadingWhite | (changeValue ? (int)ExtendedNumberStyles.AllowLeadingWhite : 0));
		}

		/// <summary>数値の後に行の先頭からで連続する空白文字のみ存在することを許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowTrailingWhite(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowTrailingWhite | (changeValue ? (int)ExtendedNumberStyles.AllowTrailingWhite : 0));
		}

		/// <summary>数値に前に符号が付いても許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles LeadingSign(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.LeadingSign | (changeValue ? (int)ExtendedNumberStyles.LeadingSign : 0));
		}

		/// <summary>数値に後ろに符号が付いても許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles TrailingSign(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.TrailingSign | (changeValue ? (int)ExtendedNumberStyles.TrailingSign : 0));
		}

		/// <summary>数値にかっこが付いても許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles Parentheses(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.Parentheses | (changeValue ? (int)ExtendedNumberStyles.Parentheses : 0));
		}

		/// <summary>数値に小数点記号があっても許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowDecimalPoint(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowDecimalPoint | (changeValue ? (int)ExtendedNumberStyles.AllowDecimalPoint : 0));
		}

		/// <summary>数値に桁区切り記号があっても許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowThousands(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowThousands | (changeValue ? (int)ExtendedNumberStyles.AllowThousands : 0));
		}

		/// <summary>数値が指数表記であっても許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowExponent(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowExponent | (changeValue ? (int)ExtendedNumberStyles.AllowExponent : 0));
		}

		/// <summary>数値に通貨記号があっても許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowCurrencySymbol(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowCurrencySymbol | (changeValue ? (int)ExtendedNumberStyles.AllowCurrencySymbol : 0));
		}

		/// <summary>解釈する観点で数値の全体は不完全でも前の方から切り出していく解釈をしないかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles ProhibitCutHead(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.ProhibitCutHead | (changeValue ? (int)ExtendedNumberStyles.ProhibitCutHead : 0));
		}

		/// <summary>解釈する観点で数値の全体は不完全でも後ろの方から切り出していく解釈をしないかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles ProhibitCutTail(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.ProhibitCutTail | (changeValue ? (int)ExtendedNumberStyles.ProhibitCutTail : 0));
		}

		/// <summary>表示する観点で指数表記が必要な場合において、指数に先行する 0 を除去しても指数表記を許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowCutExponentLeadingZero(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowCutExponentLeadingZero | (changeValue ? (int)ExtendedNumberStyles.AllowCutExponentLeadingZero : 0));
		}

		/// <summary>数値は 16 進表記で表現されているかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles HexSpecifier(this ExtendedNumberStyles option, bool changeValue) {
			// Clear-then-set on HexSpecifier. Setting it makes DecSpecifier false without changing
			// the four SpecialConvert flags.
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.HexSpecifier | (changeValue ? (int)ExtendedNumberStyles.HexSpecifier : 0));
		}

		/// <summary>符号付き実数値で整数部分が 0 である場合、ドットで始まる表現やドットを含まない表現も許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowLeadingZero(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowLeadingZero | (changeValue ? (int)ExtendedNumberStyles.AllowLeadingZero : 0));
		}

		/// <summary>数値の前に行の先頭から区切り文字を含む空白文字があることを許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowLeadingLine(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowLeadingLine | (changeValue ? (int)ExtendedNumberStyles.AllowLeadingLine : 0));
		}

		/// <summary>数値の後に行の末尾から区切り文字を含む空白文字があることを許可するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowTrailingLine(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowTrailingLine | (changeValue ? (int)ExtendedNumberStyles.AllowTrailingLine : 0));
		}

		/// <summary>表示する観点で割合表記でない場合、数値をパーセントや千分率にした表現かどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowPercentSymbol(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowPercentSymbol | (changeValue ? (int)ExtendedNumberStyles.AllowPercentSymbol : 0));
		}

		/// <summary>表示する観点で 16 進数の接頭辞を使用するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles AllowHexPrefix(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.AllowHexPrefix | (changeValue ? (int)ExtendedNumberStyles.AllowHexPrefix : 0));
		}

		/// <summary>数値の書式文字として、2進数を使用するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles BitSpecifier(this ExtendedNumberStyles option, bool changeValue) {
			// Sets or clears BitSpecifier only. Unlike Specifier(style, value), it does not clear
			// another specifier that is already present.
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.BitSpecifier | (changeValue ? (int)ExtendedNumberStyles.BitSpecifier : 0));
		}

		/// <summary>数値の書式文字として、8進数を使用するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles OctSpecifier(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.OctSpecifier | (changeValue ? (int)ExtendedNumberStyles.OctSpecifier : 0));
		}

		/// <summary>数値の書式文字として、4桁ごと2文字UTF-8文字エンコードを使用するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles CharWordSpecifier(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.CharWordSpecifier | (changeValue ? (int)ExtendedNumberStyles.CharWordSpecifier : 0));
		}

		/// <summary>数値の書式文字として、5桁ごと3文字UTF-8文字エンコードを使用するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles CharWordSpecifier5(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.CharWordSpecifier5 | (changeValue ? (int)ExtendedNumberStyles.CharWordSpecifier5 : 0));
		}

		/// <summary>符号付きの値とみなして解釈するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles SignStricted(this ExtendedNumberStyles option, bool changeValue) {
			// Writes SignStricted without touching UnsignStricted, so both can end up set.
			// FormatAbs is then still true.
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.SignStricted | (changeValue ? (int)ExtendedNumberStyles.SignStricted : 0));
		}

		/// <summary>符号付きの値とみなして解釈しないかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles UnsignStricted(this ExtendedNumberStyles option, bool changeValue) {
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.UnsignStricted | (changeValue ? (int)ExtendedNumberStyles.UnsignStricted : 0));
		}

		/// <summary>結果を小文字で返すかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles UseLowerChar(this ExtendedNumberStyles option, bool changeValue) {
			// ToFormatStyle calls this with IsLower of the input and a not-None check. A false
			// argument clears any UseLowerChar already present.
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.UseLowerChar | (changeValue ? (int)ExtendedNumberStyles.UseLowerChar : 0));
		}

		/// <summary>Single型や Double型で意味のある情報まで保存するかどうかを置換え可能であるなら、置き換えて返します。</summary>
		public static ExtendedNumberStyles RoundTrip(this ExtendedNumberStyles option, bool changeValue) {
			// Clear-then-set on RoundTrip, the flag the 'R' preset carries.
			return (ExtendedNumberStyles)((int)option & ~ (int)ExtendedNumberStyles.RoundTrip | (changeValue ? (int)ExtendedNumberStyles.RoundTrip : 0));
		}

		#endregion

		#region TextAlignment



		/// <summary>文字の存在する四角形から文字盤が溢れることを許可しない解釈をするかどうかを置き換えて返します。</summary>
		public static TextAlignment ProhibitCutHead(this TextAlignment option, bool changeValue) {
			// This is the TextAlignment member, not the ExtendedNumberStyles one.
			// HorizontalOverWidth turns it into the HorizontalOverWidthLeft bits.
			return (TextAlignment)((int)option & ~ (int)TextAlignment.ProhibitCutHead | (changeValue ? (int)TextAlignment.ProhibitCutHead : 0));
		}

		/// <summary>文字盤を同じ大きさの四角形に沿って複数積んでいくタイルにした場合に文字の存在する四角形の領域から文字盤が溢れることを許可しない解釈をするかどうかを置き換えて返します。</summary>
		public static TextAlignment ProhibitCutTail(this TextAlignment option, bool changeValue) {
			// HorizontalOverWidth maps this flag to HorizontalOverWidthRight. Clearing it removes
			// that bit from later HorizontalOverWidth results.
			return (TextAlignment)((int)option & ~ (int)TextAlignment.ProhibitCutTail | (changeValue ? (int)TextAlignment.ProhibitCutTail : 0));
		}



		/// <summary>文字の存在する四角形から文字盤が溢れることを許可しない解釈をするか判断します。</summary>
		public static bool ProhibitCutHead(this TextAlignment option) {
			// Any set bit of the member makes this true. HorizontalOverWidth uses it to decide on
			// HorizontalOverWidthLeft.
			return ((option & TextAlignment.ProhibitCutHead) != 0);
		}

		/// <summary>文字盤を同じ大きさの四角形に沿って複数積んでいくタイルにした場合に文字の存在する四角形の領域から文字盤が溢れることを許可しない解釈をするか判断します。</summary>
		public static bool ProhibitCutTail(this TextAlignment option) {
			// HorizontalOverWidth uses this reader to decide on HorizontalOverWidthRight.
			return ((option & TextAlignment.ProhibitCutTail) != 0);
		}

		/// <summary>現在の設定において考えられる横の配置と禁止オプションを現在の設定に矛盾しない組み合わせで返します。</summary>
		public static TextAlignment HorizontalOverWidth(this TextAlignment option) {
			// Starts from the horizontal bits only, then ORs in HorizontalOverWidthLeft when
			// ProhibitCutHead is set and HorizontalOverWidthRight when ProhibitCutTail is set. For
			// example, a value with ProhibitCutHead only yields its horizontal part plus
			// HorizontalOverWidthLeft. The vertical bits are dropped, except where they fall
			// inside HorizontalDock.
			TextAlignment result = (TextAlignment)( (int)option.Horizontal() | (option.ProhibitCutHead() ? (int)TextAlignment.HorizontalOverWidthLeft : 0) | (option.ProhibitCutTail() ? (int)TextAlignment.HorizontalOverWidthRight : 0) );
			return result;
		}

		/// <summary>TextAlignment の水平配置に関する情報のみを切り出して返します。</summary>
		/// <param name="option">水平配置のみを切り出せる TextAlignment の値。</param>
		/// <returns>option の横方向の配置のみを含んだ値。</returns>
		public static TextAlignment Horizontal(this TextAlignment option) {
			// Returns the bits of HorizontalDock present in option. A result of 0 means no
			// horizontal placement is set.
			return (option & CheckHorizontalMask);
		}

		/// <summary>TextAlignment の垂直配置に関する情報のみを切り出して返します。</summary>
		/// <param name="option">垂直配置のみを切り出せる TextAlignment の値。</param>
		/// <returns>option の縦方向の配置のみを含んだ値。</returns>
		public static TextAlignment Vertical(this TextAlignment option) {
			// Returns the VerticalDock bits of option. The horizontal part is cleared, so the
			// result can be compared with vertical members directly.
			return (option & CheckVerticalMask);
		}

		/// <summary>指定した TextAlignment の置き換え可能な水平に関する情報を置き換えた TextAlignment を返します。</summary>
		/// <param name="option">置き換えの対象となる TextAlignment の値。</param>
		/// <param name="changeValue">置き換えの情報を持ち、水平配置情報のみの TextAlignment の値。</param>
		/// <returns>option の横方向の配置の情報を changeValue で上書きした値。</returns>
		public static TextAlignment Horizontal(this TextAlignment option, TextAlignment changeValue) {
			// Bits of changeValue outside HorizontalDock are ignored, so passing a full alignment
			// value changes only its horizontal part. Passing 0 clears the horizontal placement.
			return (option & ~CheckHorizontalMask) | (changeValue & CheckHorizontalMask);
		}

		/// <summary>TextAlignment の値の置き換え可能な垂直に関する情報を置き換えた TextAlignment を返します。</summary>
		/// <param name="option">置き換えの対象となる TextAlignment の値。</param>
		/// <param name="changeValue">置き換えの情報を持ち、垂直配置情報のみの TextAlignment の値。</param>
		/// <returns>option の縦方向の配置の情報を changeValue で上書きした値。</returns>
		public static TextAlignment Vertical(this TextAlignment option, TextAlignment changeValue) {
			// The vertical counterpart of Horizontal(option, value). The horizontal bits of option
			// and the non-vertical bits of changeValue are kept out of the exchange.
			return (option & ~CheckVerticalMask) | (changeValue & CheckVerticalMask);
		}
		#endregion

	}
}
