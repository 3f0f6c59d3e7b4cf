/*
 * Holds the settings used to lay out, rewrite and search strings. MatrixFormat keeps column widths
 * and row heights, either given or measured from sample cells, and returns them cyclically per
 * column or row, with fixed defaults when none are set. StringEditArgs expands backslash tags in a
 * replacement pattern in a fixed order: number tags, then text tags, then regex group tags, then
 * escape sequences. StringSearchArgs keeps a pattern and its options together with a compiled
 * Regex that is rebuilt whenever either changes and after deserialization. XsvFormat describes
 * delimited file layouts and offers a set of predefined ones.
 */
namespace PelsaVan.Text
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;

	using PelsaVan;
	using PelsaVan.ComponentModel;
	using System.Runtime.Serialization;
	using System.Collections.ObjectModel;

	/// <summary>一覧表示に際するフォーマット描画情報</summary>
	[Serializable]
	public struct MatrixFormat : System.Runtime.Serialization.IDeserializationCallback
	{
		/// <summary>
		/// Column widths, either null (no widths set) or non-empty, because ToValidLengthArray
		/// turns an empty or all-negative input into null.
		/// </summary>
		private readonly int[] _values_length;
		/// <summary>
		/// Row heights, under the same rule of null or non-empty as the widths.
		/// </summary>
		private readonly int[] _line_length;
		private readonly TextAlignment _align;
		private readonly string _separator;
		private readonly string _line_separator;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		/// <summary>静的 Equals (2 つのインスタンスが等しいかどうかを判断します)</summary>
		public static new bool Equals(object objA, object objB) { return object.Equals(objA, objB); }

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		/// <summary>静的 ReferenceEquals (指定された Object インスタンスが同一のインスタンスであるかどうかを判断します)</summary>
		public static new bool ReferenceEquals(object objA, object objB) { return object.ReferenceEquals(objA, objB); }


		/// <summary>ヌルまたは要素数0のとき、null を返す</summary>
		private static int[] ToValidLengthArray(IEnumerable<int> lengths)
		{
			if (lengths == null)
				return null;

			// Negative lengths are dropped but zeros are kept, so {3, -1, 0, 5} becomes {3, 0, 5}
			// and {-2} becomes null.
			var lens = lengths.Where(len => 0 <= len).ToArray();
			return lens.Length == 0 ? null : lens;
		}


		/// <summary>インスタンスを初期化します</summary>
		/// <exception cref="ArgumentNullException">separator と lineSeparator は null にできません</exception>
		public MatrixFormat(IEnumerable<int> valuesLength, IEnumerable<int> linesLength = null, TextAlignment textAlign = TextAlignment.ProhibitCutHead, string separator = "", string lineSeparator = "\r\n")
		{
			// Both separators are checked before any field is set. The default empty column
			// separator is accepted, and only null is refused.
			Checker.ArgumentNotNull(separator, 1, null);
			Checker.ArgumentNotNull(lineSeparator, 1, null);

			this._values_length = ToValidLengthArray(valuesLength);
			this._line_length = ToValidLengthArray(linesLength);
			this._align = textAlign;
			this._separator = separator;
			this._line_separator = lineSeparator;
		}

		/// <summary>インスタンスを初期化します</summary>
		public MatrixFormat(int valuesLength, IEnumerable<int> linesLength = null, TextAlignment textAlign = TextAlignment.ProhibitCutHead, string separator = "", string lineSeparator = "\r\n")
			: this(TypeInference.Cash(valuesLength).Repeat(1), linesLength, textAlign, separator, lineSeparator)
		{ }


		/// <summary>サンプル文字列からフォーマットを生成する</summary>
		/// <param name="sample">文字列配列の配列</param>
		public static MatrixFormat FromSample
		(
			IEnumerable<IEnumerable<string>> sample,
			TextAlignment textAlign = TextAlignment.ProhibitCutHead, string separator = "", string lineSeparator = "\r\n"
		)
		{
			Checker.ArgumentNotNull(sample, 1, null);

			// Maps a column index to the widest line seen in that column over all rows. The sorted
			// keys make Values come out in column order.
			var columns = new SortedDictionary<int, int>();
			// Holds one entry per sample row, in row order: the largest CountLine result among
			// that row's cells. A row without non-null cells contributes 0.
			var lines = new Queue<int>();

			foreach (var line in sample)
			{
				int mline = 0, ncol = 0;
				foreach (var col in line)
				{
					// A null cell is skipped without advancing ncol, so the next cell in that row
					// is measured as this column.
					if (col == null) { continue; }

					mline = Math.Max(mline, col.CountLine());

					//セル = { 複数行{ 複数文字列{ 文字数 } } }
					var string_max = col.Split(Chars.LineSeparators, StringSplitAdditionalOptions.None).Select(s => s.Length).Max();  //複数行 のうちの 文字列の最大文字数

					// Each column keeps its maximum over all rows. For example, rows {"ab", "c"}
					// and {"xyz"} give column 0 = max(2, 3) = 3 and column 1 = 1.
					columns[ncol] = columns.ContainsKey(ncol) ? Math.Max(columns[ncol], string_max) : string_max;
					++ncol;
				}
				lines.Enqueue(mline);
			}

			// Both lists go through ToValidLengthArray. StringLength and LineLength later index
			// them cyclically and pass the entry through LimitMin(1): widths {4, 6} give column 3
			// the value 6, because 3 % 2 = 1. With no widths set, StringLength returns 10 and
			// LineLength returns 1.
			return new MatrixFormat(columns.Values, lines, textAlign, separator, lineSeparator);
		}


		/// <summary>ベース文字列長を設定した場合0でない文字列長の取りうる最大値</summary>
		public int GetMaxLength() { return _values_length == null || _values_length.Length == 0 ? 10 : (_values_length.Max()).LimitMin(1);  }

		/// <summary>ベース文字列長を設定した場合0でない文字列長さ</summary>
		public int StringLength(int columnIndex) { return columnIndex < 0 || _values_length == null || _values_length.Length == 0 ? 10 : (_values_length[columnIndex % _values_length.Length]).LimitMin(1); }

		/// <summary>ベース行数を設定した場合0でない行数</summary>
		public int LineLength(int rowIndex) { return rowIndex < 0 || _line_length == null || _line_length.Length == 0 ? 1 : (_line_length[rowIndex % _line_length.Length]).LimitMin(1); }


		/// <summary>読み取り専用プロパティ: 文字列の寄せ方向</summary>
		public TextAlignment Alignment { get { return this._align; } }

		/// <summary>読み取り専用プロパティ: カラム間区切り文字列</summary>
		public string Separator { get { return _separator ?? ""; } }

		/// <summary>読み取り専用プロパティ: 行区切り文字列</summary>
		public string LineSeparator { get { return _line_separator ?? "\r\n"; } }


		/// <summary>フォーマット記述を string 化</summary>
		public override string ToString()
		{
			// Describes only the widths and the horizontal part of the alignment, joined with the
			// raw _separator field. Row heights and the line separator are left out.
			return NumberFormatOptions.ToStringValid(this._values_length != null,
				new string[] { (this._values_length ?? new int[0]).ToStrings().ConcatItem(_align.Horizontal().ToString()).ToSingleString(_separator) });
		}

		#region IDeserializationCallback メンバ

		/// <summary>逆シリアライズ後に内容を検証する</summary>
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			// Re-checks the rules the constructor guarantees, because deserialized data does not
			// pass through it: separators must be non-null, and each length array must be null or
			// non-empty.
			Checker.ArgumentNotNull(_separator, 1, null);
			Checker.ArgumentNotNull(_line_separator, 1, null);

			Checker.ArgumentTrue(_values_length == null || 0 < _values_length.Length, 1, null);
			Checker.ArgumentTrue(_line_length == null || 0 < _line_length.Length, 1, null);
		}

		#endregion
	}



	/// <summary>文字列書き換え定義固定情報を格納するクラス</summary>
	[Serializable]
	public sealed class StringEditArgs : PelsaVanCore.NonElement, IDeserializationCallback
	{
		/// <summary>
		/// Constructor, CopyFrom from a constructed instance and the Pattern setter all keep this
		/// non-null, and an empty pattern still counts as valid for IsValid.
		/// </summary>
		private string _pattern;
		private StringEditOptions _option;

		/// <summary>逆シリアライズ後に処理を回復する</summary>
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			// The tag delegates are not serialized, so they arrive null. Assigning them through
			// the properties passes false to UseTagText and UseTagNumber, which keeps Option in
			// step with the missing resolvers. The edited callback is not restored.
			TextTagFunction = this._text_tag;
			NumberTagFunction = this._number_tag;
		}


		/// <summary>
		/// These delegates are excluded from serialization and must be set again after loading.
		/// </summary>
		[NonSerialized]
		private TagGetter _text_tag;
		[NonSerialized]
		private TagGetter _number_tag;
		[NonSerialized]
		private EditedCallback _edited;


		/// <summary>インスタンスを初期化します</summary>
		private StringEditArgs(string pattern, StringEditOptions option, TagGetter textTag, TagGetter numberTag)
		{
			// The delegates are stored directly, so unlike the property setters this leaves the
			// option flags exactly as given.
			this._pattern = pattern ?? "";
			this._option = option;
			this._text_tag = textTag;
			this._number_tag = numberTag;
		}

		/// <summary>文字列の書き換え情報を作る</summary>
		/// <param name="replacePattern">書き換えパターン</param>
		/// <param name="editOption">編集オプション</param>
		/// <param name="textTag">テキストタグ取得</param>
		/// <param name="numberTag">ナンバータグ取得</param>
		public static StringEditArgs FromPattern(string replacePattern, StringEditOptions editOption = StringEditOptions.UseAllTags, TagGetter textTag = null, TagGetter numberTag = null)
		{
			return new StringEditArgs(replacePattern, editOption, textTag, numberTag);
		}


		/// <summary>他のインスタンスと内容を同一にする</summary>
		public void CopyFrom(StringEditArgs other)
		{
			Checker.ArgumentNotNull(other, 1, null);

			this._pattern = other._pattern;
			this._option = other._option;
			// The delegates are shared by reference, including any counter captured by a
			// NumberTagSeries delegate. The edited callback is not copied.
			this._text_tag = other._text_tag;
			this._number_tag = other._number_tag;
		}


		/// <summary>内容が有効かどうか</summary>
		public bool IsValid { get { return _pattern != null; } }


		/// <summary>書き換えパターン</summary>
		public string Pattern { get { return this._pattern; } set { Checker.ArgumentNotNull(value, 1, null); this._pattern = value; } }


		/// <summary>文字列の書き換えオプション</summary>
		public StringEditOptions Option { get { return this._option; } set { this._option = value; } }


		/// <summary>テキストタグを解決する 関数を取得または設定します</summary>
		/// <value>
		/// “書き込み”を試みたとき、<see cref="StringEditOptions"/> は 
		/// 値の有無に応じてタグ解決を読み書きします。
		/// </value>
		public TagGetter TextTagFunction
		{
			get
			{
				return this._text_tag;
			}
			set
			{
				this._text_tag = value;
				// Passes whether a resolver is present to UseTagText and stores the result, so
				// Edit's flag check follows the delegate.
				this.Option = this.Option.UseTagText(this._text_tag != null);
			}
		}

		/// <summary>ナンバータグを解決する 関数を取得または設定します</summary>
		/// <value>
		/// “書き込み”を試みたとき、<see cref="StringEditOptions"/> は 
		/// 値の有無に応じてタグ解決を読み書きします。
		/// </value>
		public TagGetter NumberTagFunction
		{
			get
			{
				return this._number_tag;
			}
			set
			{
				this._number_tag = value;
				// Same as the text tag: the number tag flag is derived from whether the delegate
				// is present.
				this.Option = this.Option.UseTagNumber(this._number_tag != null);
			}
		}


		/// <summary>編集終了時のイベントを登録する</summary>
		public void SetEditedCallback(EditedCallback value) { _edited = value; }


		/// <summary>テキストタグを解決する <see cref="T:PelsaVan.TagGetter"/> デリゲートを作る</summary>
		public static TagGetter TextTag(Func<int, int, string> fromIndexLine)
		{
			Checker.NotNull(fromIndexLine);

			// The callback receives the tag number and the line, in the original text, where
			// source's inner range starts. If it returns null, the tag becomes source.Inner.
			return (source, match, index) => fromIndexLine(index, source.LineInOrigin(source.InnerRangeInOrigin.Start)) ?? source.Inner;
		}

		/// <summary>値を規則番号で変換して返す <see cref="T:PelsaVan.TagGetter"/> デリゲートを作る</summary>
		public static TagGetter NumberTagSeries(IIOValue<int> value, Func<int, int, int, object> fromValueLineNum = null, int interval = 1)
		{
			Checker.ArgumentNotNull(value, 1, null);

			return (source, match, length) =>
				{
					// From Edit, length is the number of @ characters in the tag, so it is at
					// least 1 there.
					Checker.ArgumentTrue(length >= 0, 1, null);

					// The shared counter is read and then advanced by interval on every resolved
					// tag. With Value 1 and interval 1, two "\@@@" tags give "001" and then "002".
					var i = value.Value;
					value.Value += interval;
					if (fromValueLineNum != null)
					{//変換する
						var num = fromValueLineNum(i, source.LineInOrigin(source.InnerRangeInOrigin.Start), source.GetNumber());
						if (!(num is int))
						{//指定関数が int 型を返してこなかった場合、その文字列を右寄せで指定の長さに整形する
							return ((num ?? "").ToString()).ToString(length, TextAlignment.Right, "*");
						}

						//変換後の結果の int は、以降の処理で 10進数のゼロ埋めで表示される
						i = (int)num;
					}
					// The "D" format pads with zeros to at least length digits and never cuts
					// digits: 1234 with length 2 prints "1234".
					return i.ToString("D" + length.ToString());
				};
		}


		/// <summary>書き換え定義文字列が存在するとき、文字列の書き換えを実行し、一致を返す</summary>
		/// <param name="source">“書き込み”先</param>
		/// <param name="match">“読み込み”</param>
		/// <returns>書き換え定義文字列を適用した文字列</returns>
		public string Edit(StringEditSource source, Match match = null)
		{
			var result = _pattern;

			// The bare form, such as "\@@@", becomes one number whose width is its length minus
			// the backslash (3 here) and which is given no match.
			if (StringOptionsExtensions.UseTagNumber(_option) && _number_tag != null)
			{//ナンバータグ
				// Only in search-tag mode: "\@@2" uses regex group 2, and "\@@@0" uses the whole
				// match with width 3 (length minus the backslash and the 0). Both must run before
				// the bare \@+ replacement, which would otherwise take the @ run and leave the
				// digit as literal text. The zero form also runs when match is null and passes
				// that null on.
				if (StringOptionsExtensions.UseTagSearch(_option))
				{//値の引用より先にナンバータグを置換する

					//正規表現検索タグ
					if (match != null)
						result = result.ReplaceByRegex(@"\\(@+)([1-9][0-9]*)", m =>
						{
							// For "\@@2", Groups[1] is "@@" (width 2) and Groups[2] is "2". The
							// tag is resolved only when 0 < 2 < match.Groups.Count; otherwise its
							// text is kept.
							var length = m.Groups[1].Length;
							var index = OperationInfoConverter.To<int>(m.Groups[2].Value, -1);
							if (0 < index && index < match.Groups.Count)
							{//正規表現グループ番号が解決可能
								return _number_tag(source, match.Groups[index], length);
							}
							return m.Value;
						});

					//ゼロタグ
					result = result.ReplaceByRegex(@"\\@+0", m => _number_tag(source, match, m.Length - 2));

				}

				//ナンバータグ
				result = result.ReplaceByRegex(@"\\@+", m => _number_tag(source, null, m.Length - 1));
			}

			if (StringOptionsExtensions.UseTagText(_option) && _text_tag != null)
			{//実テキストタグ
				result = result.ReplaceByRegex(@"\\#([0-9]+)", m =>
				{
					// The number after \# goes to the text resolver together with the current
					// match, which may be null.
					var index = OperationInfoConverter.To<int>(m.Groups[1].Value, -1);
					return _text_tag(source, match, index);
				});
			}

			if (StringOptionsExtensions.UseTagSearch(_option))
			{//検索タグ/値宣言
				// Group tags need a match. "\2\U" inserts group 2 in upper case, while a group
				// number outside the match keeps the whole tag text, which the case suffix still
				// converts.
				if (match != null)
					result = result.ReplaceByRegex(@"\\([1-9][0-9]*)(\\U|\\L|\\u|\\l|)"
						, m => EditCoreElement(EditCoreElement(match, m, m.Groups[1]), m.Groups[2]));

				//ゼロタグ
				result = result.ReplaceByRegex(@"\\0(\\U|\\L|\\u|\\l|)", m => this.EditCoreElement(source.Inner, m.Groups[1]));
			}

			if (StringOptionsExtensions.UseTagRegex(_option))
			{//エスケープシーケンス処理
				// Splitting on a doubled backslash first keeps escaped backslashes out of the
				// replacements, and rejoining puts back a single backslash. So a\\n becomes the
				// literal text a\n, not a line break. \n and \N become CR LF, \s and \S are
				// removed, and upper- and lower-case forms act alike.
				result = string.Join(@"\", result.Split(new[] { @"\\" }, StringSplitOptions.None).Select(part => part.ToBuilder()
				.Replace("\\t", "\t").Replace("\\T", "\t")
				.Replace("\\s", "").Replace("\\S", "")
				.Replace("\\r", "\r").Replace("\\R", "\r")
				.Replace("\\b", "\b").Replace("\\B", "\b")
				.Replace("\\n", "\r\n").Replace("\\N", "\r\n")
				.ReturnString()));
			}

			// The callback fires only when the result differs from source.Inner.
			if (_edited != null && result != source.Inner)
			{//編集で内容が変化したときに通知する
				_edited.Invoke(source, result);
			}

			return result;
		}

		private string EditCoreElement(string value, Group/*出力エレメント中の ul 正規表現グループ取得結果*/ ulText)
		{
			if (!StringOptionsExtensions.UseTagUpperLower(_option)) { return value; }

			//U or L/u or l による大文字小文字の変換
			if (ulText.Value == @"\U" || ulText.Value == @"\u")
			{
				value = value.ToUpper();
			}
			else if (ulText.Value == @"\L" || ulText.Value == @"\l")
			{
				value = value.ToLower();
			}
			return value;
		}

		/// <summary>値宣言処理</summary>
		private static string EditCoreElement(Match original, Match editTag, Group/*編集タグ中の正規表現グループ取得結果*/ editTagIndex)
		{
			//正規表現グループ番号が入力で渡された正規表現の範囲内であるとき
			var i = OperationInfoConverter.To<int>(editTagIndex.Value, -1);
			// Group 0 and numbers past the last group fall through, so the caller gets the tag
			// text itself: "\9" against a match with two groups stays "\9".
			if (0 < i && i < original.Groups.Count)
			{
				return original.Groups[i].Value;
			}
			return editTag.Value;
		}


		/// <summary>情報を記述した文字列を生成する</summary>
		public sealed override string ToString()
		{
			return NumberFormatOptions.ToStringValid(this.IsValid, new string[] { this.Pattern });
		}
	}




	/// <summary>文字列検索定義固定情報を格納するクラス</summary>
	[Serializable]
	public sealed class StringSearchArgs : PelsaVanCore.NonElement, IDeserializationCallback
	{
		#region 内容・不変か

		private string _pattern = "";
		private StringSearchOptions _option;

		#endregion

		/// <summary>逆シリアライズ後に処理を回復する</summary>
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			// The compiled Regex is not serialized, so it is rebuilt from the pattern and options,
			// and an invalid pattern is cleared again here.
			RegexRefresh();
		}

		/// <summary>正規表現キャッシュを回復する</summary>
		private void RegexRefresh()
		{
			if (StringOptionsExtensions.UseRegex(_option))
			{
				// In regex mode, a pattern that fails to compile is replaced by the empty string,
				// which makes IsValid false and ToRegex return null. Setting Pattern to "("
				// therefore leaves Pattern empty.
				try { _regex = new Regex(_pattern, _option.RegexOption()); }
				catch (ArgumentException) { _regex = null; }

				//正式に無効化した方が都合がいい
				if (_regex == null)
				{
					_pattern = "";
				}
			}
			else
			{
				// Plain-text mode keeps no cached Regex, so ToRegex builds an escaped one on every
				// call.
				_regex = null;
			}
		}

		[NonSerialized]
		private Regex _regex;



		/// <summary>インスタンスを初期化します</summary>
		private StringSearchArgs(string pattern, StringSearchOptions option)
		{
			this._pattern = pattern ?? "";
			this._option = option;
			// Compiling in the constructor means a bad regex pattern is already cleared when
			// FromPattern returns.
			this.RegexRefresh();
		}

		/// <summary>string から検索定義を作る</summary>
		public static StringSearchArgs FromPattern
		(
			string searchPattern,
			StringSearchOptions searchOption = StringSearchOptions.UseRegex
		)
		{
			// Null or empty input gives an instance with no pattern and no options, which IsValid
			// reports as invalid.
			if (string.IsNullOrEmpty(searchPattern))
			{
				return new StringSearchArgs(null, StringSearchOptions.None);
			}

			return new StringSearchArgs(searchPattern, searchOption);
		}


		/// <summary>他のインスタンスと内容を同一にする</summary>
		public void CopyFrom(StringSearchArgs other)
		{
			Checker.ArgumentNotNull(other, 1, null);

			this._pattern = other._pattern;
			this._option = other._option;
			// The Regex object is shared with other, not rebuilt.
			this._regex = other._regex;
		}


		/// <summary>内容が有効かどうか</summary>
		public bool IsValid { get { return !string.IsNullOrEmpty(_pattern); } }


		/// <summary>検索パターン文字列 または 正規表現パターン文字列</summary>
		public string Pattern
		{
			get { return this._pattern; }
			set
			{
				Checker.ArgumentNotNull(value, 1, null);
				// An unchanged value returns early, so no recompilation happens.
				if (this._pattern == value) { return; }

				this._pattern = value;
				this.RegexRefresh();
			}
		}


		/// <summary>文字列の検索オプション</summary>
		public StringSearchOptions Option
		{
			get { return this._option; }
			set
			{
				if (this._option == value) { return; }

				this._option = value;
				this.RegexRefresh();
			}
		}


		/// <summary>回復された正規表現を取得する</summary>
		public Regex Regex { get { return this._regex; } }


		/// <summary>正規表現を作成する (正しくない Option を指定すると null を返します)</summary>
		public Regex ToRegex(bool strictForward = false)
		{
			if (!this.IsValid)
			{
				return null;
			}
			// The cached Regex is reused unless strictForward is requested and the cached one
			// scans right to left.
			if(this.Regex != null)
			{
				if (!strictForward || !this.Regex.RightToLeft)
				{
					return this.Regex;
				}
			}

			
			var p = this.Pattern;
			if (!StringOptionsExtensions.UseRegex(this.Option))
			{
				// In plain-text mode the pattern is escaped so it matches literally: "a.b" becomes
				// "a\.b".
				p = Regex.Escape(p);
			}

			var opt = this.Option.RegexOption();
			// With strictForward set, the options go through Forward(true) before compiling.
			if (strictForward) { opt = opt.Forward(true); }

			try
			{
				// A compilation failure gives null instead of an exception.
				var r = p.Regex(opt);
				return r;
			}
			catch (ArgumentException) { return null; }
		}


		/// <summary>情報を記述した文字列を生成する</summary>
		public sealed override string ToString()
		{
			return NumberFormatOptions.ToStringValid(this.IsValid, new string[] { this.Pattern });
		}
	}



	/// <summary>テキスト-フォーマット 情報</summary>
	[Serializable]
	public struct XsvFormat
	{
		private readonly string _file_type_name;	//filter ファイル種別名
		private readonly string _file_extension;	//filter ファイル拡張子

		private readonly string _line_separator;                                //行区切り文字
		/// <summary>
		/// Either null or the given separators in order. IsValid needs it to pass Searchable(), and
		/// Separator returns its first entry.
		/// </summary>
		private readonly ReadOnlyCollection<string> _separators;                //区切り文字列
		private readonly ReadOnlyCollection<string> _catchers;                  //テキストフィールド判定情報
		private readonly bool _multi_line_usable;                               //改行コードをセル内部で許可


		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		/// <summary>静的 Equals (2 つのインスタンスが等しいかどうかを判断します)</summary>
		public static new bool Equals(object objA, object objB) { return object.Equals(objA, objB); }

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		/// <summary>静的 ReferenceEquals (指定された Object インスタンスが同一のインスタンスであるかどうかを判断します)</summary>
		public static new bool ReferenceEquals(object objA, object objB) { return object.ReferenceEquals(objA, objB); }


		/// <summary>定義済み値</summary>
		public static readonly XsvFormat
			Text = new XsvFormat("Text File", "txt", separator: " ", multiLineUsable: false),
			Csv = new XsvFormat("CSV File (Simple)", "csv", separator: ",", multiLineUsable: false),
			CsvExtended = new XsvFormat("CSV File (Extended)", "csv", separator: ",", catchers: Chars.ValueCatchers, multiLineUsable: false),
			CsvMultiLine = new XsvFormat("CSV File (Multi Line Supported)", "csv", separator: ",", catchers: Chars.ValueCatchers, multiLineUsable: true),
			TsvText = new XsvFormat("TSV Text File (Tab Separated Value)", "txt", separator: "\t", multiLineUsable: false),
			Tsv = new XsvFormat("TSV File (Tab Separated Value)", "tsv", separator: "\t", multiLineUsable: false),
			SsvText = new XsvFormat("SSV Text File (Spase Separated Value)", "txt", separators: Chars.Spaces, multiLineUsable: false),
			SsvTextExtended = new XsvFormat("SSV Text File (Extended)", "txt", separators: Chars.Spaces, catchers: Chars.ValueCatchers, multiLineUsable: false),
			SsvTextMultiLine = new XsvFormat("SSV Text File (Multi Line Supported)", "txt", separators: Chars.Spaces, catchers: Chars.ValueCatchers, multiLineUsable: true),
			Ssv = new XsvFormat("SSV Data File (Spase Separated Value)", "", separators: Chars.Spaces, multiLineUsable: false),
			SsvExtended = new XsvFormat("SSV Data File (Extended)", "", separators: Chars.Spaces, catchers: Chars.ValueCatchers, multiLineUsable: false),
			SsvMultiLine = new XsvFormat("SSV Data File (Multi Line Supported)", "", separators: Chars.Spaces, catchers: Chars.ValueCatchers, multiLineUsable: true);

		/// <summary>定義済みの情報</summary>
		public static IEnumerable<XsvFormat> FileKinds
		{
			get
			{
				// Yields all twelve predefined formats, with Tsv listed before TsvText, unlike
				// their declaration order.
				yield return Text;
				yield return Csv;
				yield return CsvExtended;
				yield return CsvMultiLine;
				yield return Tsv;
				yield return TsvText;
				yield return SsvText;
				yield return SsvTextExtended;
				yield return SsvTextMultiLine;
				yield return Ssv;
				yield return SsvExtended;
				yield return SsvMultiLine;
			}
		}


		/// <summary>インスタンスを初期化します</summary>
		public XsvFormat(
			string fileTypeName,
			string fileExtension,
			string separator,
			string catcher = null,
			bool multiLineUsable = false,
			string lineSeparator = "\r\n")
			: this(
				fileTypeName: fileTypeName, fileExtension: fileExtension,
				separators: separator != null ? new string[] { separator } : null,
				catchers: catcher != null ? new string[] { catcher } : null,
				multiLineUsable: multiLineUsable, lineSeparator: lineSeparator)
		{ }

		/// <summary>インスタンスを初期化します</summary>
		public XsvFormat(
			string fileTypeName,
			string fileExtension,
			string separator,
			IList<string> catchers,
			bool multiLineUsable = false,
			string lineSeparator = "\r\n")
			: this(
				fileTypeName: fileTypeName, fileExtension: fileExtension,
				separators: new string[] { separator }, catchers: catchers,
				multiLineUsable: multiLineUsable, lineSeparator: lineSeparator)
		{ }

		/// <summary>インスタンスを初期化します</summary>
		/// <param name="fileTypeName">ファイル種別名</param>
		/// <param name="fileExtension">ファイル拡張子</param>
		/// <param name="separators">フィールド区切り文字情報</param>
		/// <param name="multiLineUsable">テキストフィールド内の改行を許可するかどうか</param>
		/// <param name="catchers">テキストフィールド判定情報</param>
		/// <param name="lineSeparator">行区切り文字列</param>
		public XsvFormat(
			string fileTypeName, string fileExtension,
			IList<string> separators,
			IList<string> catchers = null, bool multiLineUsable = false,
			string lineSeparator = "\r\n")
		{
			// Both shorter constructors end here. The first turns a null separator into null
			// separators, and the second always wraps its separator in an array.
			this._file_type_name = fileTypeName;
			// The extension is sanitized by ToFileSystemValidChars and then loses its leading
			// dots. A null extension stays null and makes the instance invalid, while the empty
			// extension of the Ssv formats is accepted.
			this._file_extension = fileExtension == null ? null : Chars.ToFileSystemValidChars(fileExtension, true, false).TrimStart('.');
			this._line_separator = lineSeparator;
			this._separators = separators.Searchable() ? separators.ToArrayCast().ToReadOnlyCollection() : null;
			this._catchers = catchers.Searchable() ? catchers.ToArrayCast().ToReadOnlyCollection() : null;
			// Multi-line support is forced off when there are no catchers, as for Text, Csv and
			// Tsv.
			this._multi_line_usable = this._catchers == null ? false : multiLineUsable;

			// An invalid instance ends with every field null or false, the same state as
			// default(XsvFormat).
			if (!this.IsValid)
			{//無効なインスタンスにする
				this._file_type_name = null;
				this._file_extension = null;
				this._line_separator = null;
				this._separators = null;
				this._catchers = null;
				this._multi_line_usable = false;
			}
		}


		/// <summary>内部情報が有効かどうか</summary>
		public bool IsValid { get { return this._file_type_name != null && this._file_extension != null && this._line_separator != null && this._separators.Searchable(); } }

		/// <summary>空でない値を持っているかどうか</summary>
		public bool IsCatchable { get { return this._catchers.Searchable(); } }


		/// <summary>情報名を取得する</summary>
		public string FileTypeName { get { return this._file_type_name ?? (FileExtension.Length > 0 ? FileExtension + " File" : ""); } }

		/// <summary>ファイル拡張子情報</summary>
		public string FileExtension { get { return this._file_extension ?? ""; } }

		/// <summary>行区切り述部情報</summary>
		public string LineSeparator { get { return this._line_separator ?? "\r\n"; } }

		/// <summary>列区切り述部情報</summary>
		public IList<string> Separators { get { return this._separators; } }

		/// <summary>テキストフィールド識別情報</summary>
		public IList<string> Catchers { get { return this._catchers; } }



		/// <summary>列区切り述部文字情報</summary>
		public string Separator { get { return this.IsValid ? this._separators[0] : null; } }

		/// <summary>テキストフィールド宣言文字情報</summary>
		public string Catcher { get { return this.IsCatchable ? this._catchers[0] : null; } }

		/// <summary>テキストフィールド内に改行コードが含まれることを想定している</summary>
		public bool SupportsMultiLine { get { return this._multi_line_usable; } }



		/// <summary>名前が違うだけの同じ値にするファクトリメソッド</summary>
		public XsvFormat ChangeName(string name)
		{
			// A null name returns this value unchanged. Otherwise the current settings pass back
			// through the main constructor, so an invalid value stays invalid.
			if (name == null)
				return this;
			return new XsvFormat(name, this.FileExtension, this.Separators, this.Catchers, this.SupportsMultiLine, this.LineSeparator);
		}


		/// <summary>情報を記述した文字列を生成する</summary>
		public override string ToString()
		{
			// Every " File" in the result is removed, so the name "CSV File (Simple)" contributes
			// "CSV (Simple)".
			return NumberFormatOptions.ToStringValid(this.IsValid, new string[] { this._file_type_name }).Replace(" File", "");
		}
	}
}
