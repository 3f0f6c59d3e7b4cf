using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PelsaVan {
  /// <summary>
  /// 配列・リストで使用する添字を表すクラスです。
  /// 範囲を保持するだけで、配列・リストとの連携は使用者が
  /// 責任を持つ必要があります。
  /// </summary>
  [Serializable]
  public struct IndexRange : IEquatable<IndexRange>, IComparable<IndexRange>, IComparable {

    /// <summary>
    /// Upper bound for the stored start and length. Because Start is kept as start + 1, this bound
    /// keeps that sum inside int.
    /// </summary>
    private const int __max_value = 2147483632;
    /// <summary>
    /// 無効値を表します。
    /// </summary>
    public static readonly IndexRange Invalid = new IndexRange(-1, 0);
    /// <summary>
    /// Start位置。
    /// </summary>
    private readonly int _start_plus;
    /// <summary>
    /// 長さ。
    /// </summary>
    private readonly int _length;

    /// <summary>
    /// Hidden from IntelliSense only; behaves like object.Equals and object.ReferenceEquals.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static new bool Equals(object objA, object objB) {
      return object.Equals(objA, objB);
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static new bool ReferenceEquals(object objA, object objB) {
      return object.ReferenceEquals(objA, objB);
    }

    /// <summary>
    /// リストの先頭から全体を取得します。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list">リスト</param>
    /// <returns>リストの先頭から範囲を示すIndexRange</returns>
    public static IndexRange From<T>(IList<T> list) {
      // A null list gives Invalid rather than an exception.
      if (null == list) { return IndexRange.Invalid; }
      IndexRange ir = IndexRange.FromLength(list.Count);
      return ir;
    }
    /// <summary>
    /// ベクトルの先頭から全体を取得します。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="vector">ベクトル</param>
    /// <returns>ベクトルの先頭から範囲を示すIndexRange</returns>
    public static IndexRange From<T>(IVector<T> vector) {
      if (null == vector) { return IndexRange.Invalid; }
      IndexRange ir = IndexRange.FromLength(vector.Dim);
      return ir;
    }
    /// <summary>
    /// IndexRangeにキャストする関数(そのまま返す)。
    /// </summary>
    /// <param name="range">IndexRange</param>
    /// <returns>rangeそのもの</returns>
    public static IndexRange From(IndexRange range) {
      return range;
    }
    /// <summary>
    /// 長さからIndexRangeを生成します。
    /// 長さが0以下なら、空のIndexRange(Start=0, Length=0)を出力します。
    /// </summary>
    /// <param name="length">長さ</param>
    /// <returns>先頭からlengthの長さのIndexRange。length&lt;=0のとき空の値</returns>
    public static IndexRange FromLength(int length) {
      return new IndexRange(0, length);
    }

    /// <summary>
    /// 有効な値を取得するためのメソッドです。
    /// </summary>
    /// <param name="start">Start位置</param>
    /// <param name="end">つづく位置</param>
    /// <param name="forward">単方向</param>
    /// <returns>IndexRange</returns>
    public static IndexRange FromStartEnd(int start, int end, bool forward = true) {
      // end is inclusive, so FromStartEnd(3, 5) covers 3, 4 and 5.
      return new IndexRange(start, end + 1 - start, forward);
    }
    /// <summary>
    /// 有効な値を取得するためのメソッドです。
    /// </summary>
    /// <param name="start">Start位置</param>
    /// <param name="next">次の位置</param>
    /// <param name="forward">単方向</param>
    /// <returns>IndexRange</returns>
    public static IndexRange FromStartNext(int start, int next, bool forward = true) {
      // next is exclusive, so FromStartNext(3, 6) covers 3, 4 and 5.
      return new IndexRange(start, next - start, forward);
    }
    /// <summary>
    /// 有効な値を取得するためのメソッドです。
    /// </summary>
    /// <param name="start">Start位置</param>
    /// <returns>IndexRange</returns>
    public static IndexRange FromStartEmpty(int start) {
      return new IndexRange(start, 0);
    }
    /// <summary>
    /// 有効な値を取得するためのメソッドです。
    /// </summary>
    /// <param name="start">Start位置</param>
    /// <returns>IndexRange</returns>
    public static IndexRange FromStartToMax(int start) {
      return new IndexRange(start, __max_value);
    }

    /// <summary>
    /// コンストラクタです。
    /// </summary>
    /// <param name="start">Start位置。負数のときInvalid</param>
    /// <param name="length">長さ。負数のとき逆順(但しstart + length &gt;= 0)</param>
    /// <remarks>
    /// このコンストラクタで生成した長さは、.Lengthで常に正数で取得できます。<br/>
    /// このとき、.IsForwardで差して方向を調べて下さい。
    /// false を返却した場合の.SearchStartは、end(=Next-1)となります。
    /// </remarks>
    public IndexRange(int start, int length) {
      // Start is stored as start + 1, so both a negative start and default(IndexRange) read as
      // Start -1, which is invalid, with _length 0.
      if (start < 0) { _start_plus = 0; _length = 0; return; }
      // A negative length extends backward from start, and start is moved to the low end. For
      // example, (5, -3) becomes start 2 covering 2..4, backward. If that would go below 0, the
      // range is clipped to 0..start-1 and becomes forward: (2, -5) gives (0, 2).
      if (length < 0) {
        if (start + length < 0) { length = start; start = 0; }
        else { start += length; }
      }
      _start_plus = 1 + start.Limit(0, __max_value);
      _length = length.Limit(-IndexRange.__max_value + start, __max_value - start);
    }
    /// <summary>
    /// 方向付きの長さを持つ値を生成します。
    /// </summary>
    /// <param name="start">Start位置。負数のとき不正な値</param>
    /// <param name="length">長さ</param>
    /// <param name="forward">startに対する長さの方向。falseは逆順</param>
    /// <remarks>
    /// このコンストラクタで生成した長さは、.Lengthで常に正数で取得できます。<br/>
    /// このとき、.IsForwardで差して方向を調べて下さい。
    /// false を返却した場合の.SearchStartは、end(=Next-1)となります。
    /// </remarks>
    public IndexRange(int start, int length, bool forward)
      : this(start, length) { _length = Math.Abs(_length); if (!forward) { _length = -_length; } }

    /// <summary>
    /// 起点です。
    /// </summary>
    public int Start { get { return _start_plus - 1; } }
    /// <summary>
    /// 終点です(Start + Length - 1)。
    /// </summary>
    public int End { get { return this.Start + this.Length - 1; } }
    /// <summary>
    /// 次回指定位置です(終点ではありません)。
    /// </summary>
    public int Next { get { return this.Start + this.Length; } }
    /// <summary>
    /// 数量です。
    /// startがInvalidの可能性を考慮し、返却値は常に正数です。
    /// </summary>
    public int Length { get { return Math.Abs(_length); } }
    /// <summary>
    /// 正しい( Start &gt;= 0 )です。
    /// </summary>
    public bool IsValid { get { return this.Start >= 0; } }
    /// <summary>
    /// 正順(searchStart &lt;= last)です。
    /// </summary>
    public bool IsForward { get { return _length >= 0; } }
    /// <summary>
    /// 検索の始点です。
    /// </summary>
    /// <remarks>
    /// Forward時: Start; Backward時: End
    /// </remarks>
    public int SearchStart { get { return this.IsForward ? this.Start : this.End; } }
    /// <summary>
    /// 長さが0である、無効値を含む。
    /// </summary>
    public bool IsEmpty { get { return !IsValid || Length == 0; } }
    /// <summary>
    /// 範囲の所属判定をします。
    /// </summary>
    /// <param name="outer">外側の範囲</param>
    /// <param name="strict">範囲外のとき Invalid の代わりに空の範囲を返します。</param>
    /// <returns>含まれる範囲を示す IndexRange</returns>
    public IndexRange In(IndexRange outer, bool strict = false) {
      // With strict set, an invalid input gives an empty range at 0 instead of Invalid.
      if (!this.IsValid || !outer.IsValid) { return strict ? IndexRange.FromStartEmpty(0) : IndexRange.Invalid; }
      // Empty ranges are tested with Start and Next so that an empty range touching the boundary
      // stays inside. For example, (5, 0) in (0, 5) gives (5, 0).
      if (0 == this.Length || 0 == outer.Length) {
        if (this.Next < outer.Start) { return strict ? IndexRange.FromStartEmpty(0) : IndexRange.Invalid; }
        if (outer.Next < this.Start) { return strict ? IndexRange.FromStartEmpty(outer.Next) : IndexRange.Invalid; }
      }
      else {
        if (this.End < outer.Start) { return strict ? IndexRange.FromStartEmpty(0) : IndexRange.Invalid; }
        if (outer.End < this.Start) { return strict ? IndexRange.FromStartEmpty(outer.Next) : IndexRange.Invalid; }
      }
      // Once the ranges touch or overlap, the result is their intersection.
      return this.OverlapOrInterval(outer);
    }
    /// <summary>
    /// thisよりも後ろにあるouterの範囲を求めます。
    /// </summary>
    /// <param name="outer">外側の範囲</param>
    /// <returns>範囲を示す IndexRange</returns>
    public IndexRange After(IndexRange outer) {
      // Example: this (2, 3) with Next 5 and outer (0, 10) gives (5, 5).
      if (!this.IsValid || !outer.IsValid || outer.Next - this.Next < 0) { return IndexRange.Invalid; }
      return new IndexRange(this.Next, outer.Next - this.Next);
    }
    /// <summary>
    /// 最終length文字を返却する。
    /// </summary>
    /// <param name="length">長さ</param>
    /// <returns>逆順の範囲</returns>
    public IndexRange Last(int length) {
      if (!this.IsValid) { return IndexRange.Invalid; }
      length = length.LimitMax(this.Length);
      // The result is backward. Example: this (2, 5) and Last(3) give 4..6.
      return IndexRange.FromStartNext(this.Next - length, this.Next, false);
    }
    /// <summary>
    /// 後に続く空(0要素)です。
    /// </summary>
    public IndexRange AfterEmpty { get { return new IndexRange(this.Next, 0); } }
    /// <summary>
    /// 前方に続く全部(0から始まる)です。
    /// </summary>
    public IndexRange Before { get { return this.IsValid ? new IndexRange(0, this.Start) : IndexRange.Invalid; } }
    /// <summary>
    /// 正順になるように取得します。
    /// </summary>
    public IndexRange Forward { get { return this.IsForward ? this : this.Reverse; } }
    /// <summary>
    /// 逆順になるように取得します。
    /// </summary>
    public IndexRange Backward { get { return this.IsForward ? this.Reverse : this; } }
    /// <summary>
    /// 方向を反転します。
    /// </summary>
    public IndexRange Reverse { get { return this.IsValid ? new IndexRange(this.Start, this.Length, !this.IsForward) : IndexRange.Invalid; } }
    /// <summary>
    /// thisとotherの範囲を含む範囲を求めます。
    /// </summary>
    /// <param name="other">もう一つのIndexRange</param>
    /// <returns>完全な範囲を示す IndexRange</returns>
    /// <remarks>
    /// forwardは、thisのプロパティに従います;
    /// </remarks>
    public IndexRange EntireRange(IndexRange other) {
      // An invalid other leaves this as it is. An invalid this returns other in forward order, not
      // in this direction.
      if (!other.IsValid) { return this; }
      if (!this.IsValid) { return other.Forward; }
      var start = Math.Min(this.Start, other.Start);
      var end = Math.Max(this.End, other.End);
      // Any gap between the two ranges is included: (0, 2) and (5, 2) give (0, 7).
      return new IndexRange(start, end - start + 1, this.IsForward);
    }
    /// <summary>
    /// otherとの交わる範囲または接触する部分を求める。
    /// </summary>
    /// <param name="other">もう一つのIndexRange</param>
    /// <returns>存在する範囲を示す IndexRange</returns>
    /// <remarks>
    /// forwardは、thisのプロパティに従います;
    /// </remarks>
    public IndexRange OverlapOrInterval(IndexRange other) {
      if (!other.IsValid || !this.IsValid) { return IndexRange.Invalid; }
      var start = Math.Max(this.Start, other.Start);
      var end = Math.Min(this.End, other.End);
      // For disjoint ranges, end - start + 1 is negative, and the constructor turns that into the
      // gap between them. For example, (0, 2) and (5, 2) give 2..4, and (0, 2) and (2, 2) give the
      // empty (2, 0).
      return new IndexRange(start, end - start + 1, this.IsForward);
    }
    /// <summary>
    /// 削除対象をこのインスタンスから切り取ったインスタンスを取得する。
    /// KEY:[Char] IndexRange.Remove, 切り取る, 削除, 除去
    /// </summary>
    /// <param name="removing"></param>
    /// <returns></returns>
    public IndexRange Remove(IndexRange removing) {
      // Only one side of this is kept. If removing starts after Start, the head before it is kept
      // and anything after removing is dropped: (0, 10) minus (3, 2) gives (0, 3). A removing
      // range that lies fully outside this leaves it unchanged.
      if (!removing.IsValid) { return this; }
      if (!this.IsValid) { return IndexRange.Invalid; }
      int s, e;
      if (this.Start < removing.Start) { s = this.Start; e = Math.Min(this.End, removing.Start - 1); }
      else if (removing.End <= this.End) { s = Math.Max(this.Start, removing.Next); e = this.End; }
      else { return IndexRange.Invalid; }
      return new IndexRange(s, e - s + 1, this.IsForward);
    }
    /// <summary>
    /// Startを変更した値を取得する。
    /// </summary>
    /// <param name="start">新しくなるStart</param>
    /// <returns></returns>
    public IndexRange ChangeStart(int start) {
      // Next stays fixed while Start moves.
      return new IndexRange(start, this.Next - start, this.IsForward);
    }
    /// <summary>
    /// Startはそのままで最終位置を変更した値を取得する。
    /// </summary>
    /// <param name="end">新しくなる最終位置</param>
    /// <returns></returns>
    public IndexRange ChangeEnd(int end) {
      return new IndexRange(this.Start, end + 1 - this.Start, this.IsForward);
    }
    /// <summary>
    /// Startはそのままで次位置を変更した値を取得する。
    /// </summary>
    /// <param name="next">新しくなる次位置</param>
    /// <returns></returns>
    public IndexRange ChangeNext(int next) {
      return new IndexRange(this.Start, next - this.Start, this.IsForward);
    }
    /// <summary>
    /// Startはそのままでlengthを変更した値を取得する。
    /// </summary>
    /// <param name="length">新しくなるlength</param>
    /// <returns></returns>
    public IndexRange ChangeLength(int length) {
      return new IndexRange(this.Start, length, this.IsForward);
    }
    /// <summary>
    /// このインスタンスの各位置を指定のoffsetだけ平行移動した値を取得する。
    /// </summary>
    /// <param name="offset">移動量</param>
    /// <returns>移動後を示す新しいインスタンス</returns>
    /// <remarks>
    /// 移動後のStartが負数になるとき、返却値は不正な値になります。
    /// </remarks>
    public IndexRange Offset(int offset) {
      return new IndexRange(this.Start + offset, this.Length, this.IsForward);
    }
    /// <summary>
    /// 長さだけを拡張する。
    /// </summary>
    /// <param name="addLength">追加する長さ。</param>
    /// <returns>長さを変更したIndexRange</returns>
    public IndexRange AddLength(int addLength) {
      return new IndexRange(this.Start, this.Length + addLength, this.IsForward);
    }
    /// <summary>
    /// 任意の添字を含むかどうを判定する。
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool Contains(int index) {
      // Next is exclusive, so an empty range contains no index.
      return this.IsValid && this.Start <= index && index < this.Next;
    }
    /// <summary>
    /// 他の添字範囲を完全に含むかどうを判定する。
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool Contains(IndexRange other) {
      // An empty other at this.Next counts as contained: (5, 0) is in (0, 5).
      return this.IsValid && other.IsValid && this.Start <= other.Start && other.Next <= this.Next;
    }
    /// <summary>
    /// 交わるかどうかを調べます。
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool Overlaps(IndexRange other) {
      // Ranges that only touch, such as (0, 3) and (3, 2), do not overlap.
      return this.IsValid && other.IsValid && this.Start < other.Next && other.Start < this.Next;
    }
    /// <summary>
    /// 基準の範囲に対する位置関係を取得する。
    /// </summary>
    /// <param name="base"></param>
    /// <returns></returns>
    public IndexRangeRelation RelationTo(IndexRange @base) {
      // Checks validity first, then compares this.Start with @base.Start, then compares the two
      // Next values. Empty bases at a shared end or start give EndsAt or StartsAt.
      return !this.IsValid
      ? (@base.IsValid ? IndexRangeRelation.IsInvalid : IndexRangeRelation.Undefined)
      : !@base.IsValid
      ? IndexRangeRelation.BaseIsInvalid
      : this.Start < @base.Start
      ? @base.Next < this.Next
      ? IndexRangeRelation.Includes
      : @base.Next == this.Next
      ? @base.Length == 0 ? IndexRangeRelation.EndsAt : IndexRangeRelation.TailIncludes
      : @base.Start < this.Next
      ? IndexRangeRelation.OverlapWithHead
      : @base.Start == this.Next
      ? IndexRangeRelation.Previous
      : IndexRangeRelation.Before
      : this.Start == @base.Start
      ? @base.Next < this.Next
      ? @base.Length == 0 ? IndexRangeRelation.StartsAt : IndexRangeRelation.HeadIncludes
      : @base.Next == this.Next
      ? IndexRangeRelation.Equal
      : @base.Start < this.Next
      ? IndexRangeRelation.IncludedInHead
      : IndexRangeRelation.Start
      : this.Start < @base.Next
      ? @base.Next < this.Next
      ? IndexRangeRelation.OverlapWithTail
      : @base.Next == this.Next
      ? IndexRangeRelation.IncludedInTail
      : IndexRangeRelation.IncludedIn
      : this.Start == @base.Next
      ? @base.Next < this.Next
      ? IndexRangeRelation.Next
      : IndexRangeRelation.End
      : IndexRangeRelation.After;
    }
    /// <summary>
    /// 任意の文字列の任意の添字間の行数を取得する。
    /// IndexRange同士がIsValid == falseのとき常に1を返す。
    /// </summary>
    /// <param name="text">テキスト</param>
    /// <returns>改行数 + 1。</returns>
    public int CountLine(string text) {
      Checker.ArgumentNotNull(text, 1);
      int ln = 1;
      // In(text, true) clips to the text. An invalid range clips to an empty range at 0, so the
      // loop does not run and the result is 1.
      for (int en = this.In(text, true).Next, i = Math.Max(this.Start, 0); i < en; i++) { if ('\n' == text[i]) { ln++; } }
      return ln;
    }
    /// <summary>
    /// 行の始まり位置から次の行の始まり位置までの
    /// (含む)を範囲として取得する。
    /// </summary>
    /// <param name="text">テキスト</param>
    /// <returns>行頭抽出された範囲</returns>
    /// <remarks>
    /// 行の先頭、行の末尾で特異な挙動をする場合は以下の準拠とする;<br/>
    ///   行の先頭と最終行の末尾に必ず挿入できるように取得する。<br/>
    /// </remarks>
    public IndexRange ExpandToLines(string text) {
      IndexRange r = this.In(text);
      if (!r.IsValid) { return IndexRange.Invalid; }
      // When no '\n' precedes, LastIndexOf returns -1, so s becomes 0.
      int s = r.Start <= 0 ? 0 : text.LastIndexOf('\n', r.Start - 1) + 1;
      // Searching from r.Next = text.Length is allowed and returns -1.
      int e = text.IndexOf('\n', r.Next);
      if (e < 0) { e = text.Length; }
      // \rは1行の対象とならないようにする
      while (0 < e && text[e - 1] == '\r') { e--; }
      // An empty line, or one made only of '\r', gives Invalid.
      if (e <= s) { return IndexRange.Invalid; }
      return IndexRange.FromStartNext(s, e, this.IsForward);
    }
    /// <summary>
    /// 改行部分を整理する意味から、改行文字の完全範囲を包含する
    /// (順逆問わず)インスタンスの取得を試みます。
    /// </summary>
    /// <param name="text">テキスト</param>
    /// <returns>改行文字列を削除した包含する範囲</returns>
    public IndexRange ShrinkToLines(string text) {
      // Returns the lines that lie strictly between the first and last '\n' inside the range,
      // without their '\r'. For example, in "ab\ncd\nef", (1, 6) gives (3, 2), which is "cd".
      if (this == this.ExpandToLines(text)) { return this; }
      IndexRange r = this.In(text);
      if (!r.IsValid) { return IndexRange.Invalid; }
      int s = text.IndexOf('\n', r.Start, r.Length);
      if (s < 0) { return IndexRange.Invalid; }
      // The search runs backward from r.End, so a '\n' at r.End itself is found.
      int e = r.End <= 0 ? 0 : text.LastIndexOf('\n', r.End);
      if (e <= s) { return IndexRange.Invalid; }
      s++;
      // \rは1行の対象とならないようにする
      for (; 0 < e && text[e - 1] == '\r'; e--) { }
      return IndexRange.FromStartNext(s, e, this.IsForward);
    }
    /// <summary>
    /// インスタンスをIndexRangeにキャストする。
    /// </summary>
    /// <param name="match">キャスト元</param>
    /// <returns>キャスト先</returns>
    public static implicit operator IndexRange(Group match) {
      // A failed match gives Invalid.
      if (null == match || !match.Success) { return Invalid; }
      IndexRange ir = new IndexRange(match.Index, match.Length);
      return ir;
    }
    /// <summary>
    /// インスタンスをIndexRangeにキャストする。
    /// </summary>
    /// <param name="text">キャスト元</param>
    /// <returns>キャスト先</returns>
    public static implicit operator IndexRange(string text) {
      if (null == text) { return Invalid; }
      // This conversion lets a string stand for the range of its whole length, as In(text) relies
      // on.
      IndexRange ir = IndexRange.FromLength(text.Length);
      return ir;
    }
    /// <summary>
    /// インスタンスをIndexRangeにキャストする。
    /// </summary>
    /// <param name="array">キャスト元</param>
    /// <returns>キャスト先</returns>
    public static implicit operator IndexRange(Array array) {
      // Only one-dimensional arrays convert; any other rank gives Invalid.
      if (null == array || 1 != array.Rank) { return Invalid; }
      IndexRange ir = IndexRange.FromLength(array.GetLength(0));
      return ir;
    }
    /// <summary>
    /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
    /// </summary>
    /// <param name="other">An object to compare with this instance.</param>
    /// <returns>A value that indicates the relative order of the objects being compared.The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="other"/> in the sort order.Zero This instance occurs in the same position in the sort order as <paramref name="other"/>.Greater than zero This instance follows <paramref name="other"/> in the sort order.</returns>
    public int CompareTo(IndexRange other) {
      // Ranges sort by Start, then by Next. For the same span, forward sorts before backward.
      if (this.Start != other.Start) { return this.Start - other.Start; }
      if (this.Next != other.Next) { return this.Next - other.Next; }
      return !this.IsForward ? (other.IsForward ? 1 : 0) : (other.IsForward ? 0 : -1);
    }
    /// <summary>
    /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
    /// </summary>
    /// <param name="obj">An object to compare with this instance, or null.</param>
    /// <returns>A value that indicates the relative order of the objects being compared. Returns 1 when <paramref name="obj"/> is null or not an IndexRange.</returns>
    public int CompareTo(Object obj) { return null == obj || typeof(IndexRange) != obj.GetType() ? 1 : this.CompareTo((IndexRange)obj); }
    /// <summary>
    /// IndexRangeの小なりイコールを定義します。
    /// </summary>
    /// <param name="left">左辺</param>
    /// <param name="right">右辺</param>
    /// <returns>比較結果</returns>
    /// <remarks>
    /// Forward/Backwardの方向も比較対象になります。
    /// </remarks>
    public static bool operator <=(IndexRange left, IndexRange right) { return left.CompareTo(right) <= 0; }
    /// <summary>
    /// IndexRangeの小なりを定義します。
    /// </summary>
    /// <param name="left">左辺</param>
    /// <param name="right">右辺</param>
    /// <returns>比較結果</returns>
    /// <remarks>
    /// Forward/Backwardの方向も比較対象になります。
    /// </remarks>
    public static bool operator <(IndexRange left, IndexRange right) { return left.CompareTo(right) < 0; }
    /// <summary>
    /// IndexRangeの大なりイコールを定義します。
    /// </summary>
    /// <param name="left">左辺</param>
    /// <param name="right">右辺</param>
    /// <returns>比較結果</returns>
    /// <remarks>
    /// Forward/Backwardの方向も比較対象になります。
    /// </remarks>
    public static bool operator >=(IndexRange left, IndexRange right) { return left.CompareTo(right) >= 0; }
    /// <summary>
    /// IndexRangeの大なりを定義します。
    /// </summary>
    /// <param name="left">左辺</param>
    /// <param name="right">右辺</param>
    /// <returns>比較結果</returns>
    /// <remarks>
    /// Forward/Backwardの方向も比較対象になります。
    /// </remarks>
    public static bool operator >(IndexRange left, IndexRange right) { return left.CompareTo(right) > 0; }
    /// <summary>
    /// IndexRangeの等価を定義します。
    /// </summary>
    /// <param name="left">左辺</param>
    /// <param name="right">右辺</param>
    /// <returns>比較結果</returns>
    /// <remarks>
    /// Forward/Backwardの方向も比較対象になります。
    /// </remarks>
    public static bool operator ==(IndexRange left, IndexRange right) { return left.Equals(right); }
    /// <summary>
    /// IndexRangeの不等価を定義します。
    /// </summary>
    /// <param name="left">左辺</param>
    /// <param name="right">右辺</param>
    /// <returns>比較結果</returns>
    /// <remarks>
    /// Forward/Backwardの方向も比較対象になります。
    /// </remarks>
    public static bool operator !=(IndexRange left, IndexRange right) { return !left.Equals(right); }
    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    /// <param name="other">An object to compare with this object.</param>
    /// <returns>true if the other parameter is equals to this object; otherwise, false.</returns>
    public bool Equals(IndexRange other) { return this.Start == other.Start && this._length == other._length; }
    /// <summary>
    /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(Object obj) {
      // A null or a boxed value of another type gives null, so the result is false.
      var other = obj as IndexRange?;
      return null != other && this == other;
    }
    /// <summary>
    /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
    /// </summary>
    /// <returns>An <see cref="T:System.Int32"/> that is the hash code for this instance.</returns>
    public override int GetHashCode() { return this.Start << 16 ^ this.Start >> 16 ^ this._length; }
    /// <summary>
    /// 古典的な表現
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
      // A range of length 0 or 1 prints only its start. For example, (3, 4) prints "[3~6](7~)".
      return this.IsValid
      ? 1 >= this.Length ? "[" + this.Start + "](" + this.Next + "~)" : "[" + this.Start + "~" + this.End + "](" + this.Next + "~)"
      : "[Invalid]";
    }
  }
}
