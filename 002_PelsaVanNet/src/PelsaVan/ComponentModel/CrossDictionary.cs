/*
 * Keeps values addressed by an outer and inner key pair as a dictionary of inner dictionaries, and
 * returns a per-instance default for any missing pair. The abstract base routes the two-key
 * indexer, ContainsKey, tuple-keyed access and enumeration through TryGetValue, TrySetValue and
 * Indexes. The internal implementation answers those calls from its outer dictionary. Inner
 * dictionaries are made by a replaceable factory on the first write to an outer key, and outer
 * entries mapped to null are treated as absent. Enumeration yields values in the order that
 * Indexes lists the key pairs.
 */
using PelsaVan.Numerics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PelsaVan.ComponentModel
{
    /// <summary>
    /// キーで指定されている、値とその値が連想付けられたコレクションのコレクションを表します。
    /// </summary>
    /// <typeparam name="TOuterKey">外側のキーの型を指定します。</typeparam>
    /// <typeparam name="TInnerKey">内側のキーの型を指定します。</typeparam>
    /// <typeparam name="TValue">値の型を指定します。</typeparam>
    public abstract class CrossDictionary<TOuterKey, TInnerKey, TValue> : PelsaVanCore.NonElement, IKeyValueCollection<Tuple<TOuterKey, TInnerKey>, TValue>, IKeyCollection<Tuple<TOuterKey, TInnerKey>>, IDimension<TValue>
    {

        /// <summary>
        /// コレクション内の各要素の既定値を取得します。
        /// </summary>
        internal readonly TValue _default;

        /// <summary>
        /// 外側のキーセットを取得します。
        /// </summary>
        public abstract TOuterKey[] GetOuterKeys();
        /// <summary>
        /// 内側のキーセットを取得します。
        /// </summary>
        /// <remarks>
        /// <para>既定実装の検索方法は外側のキーセットにあるそれぞれのキーをもつ、内側のコレクションのキーセットの和集合である。</para>
        /// </remarks>
        public abstract TInnerKey[] GetInnerKeys();
        /// <summary>
        /// 内側のキーに関連付けられている値を取得します。
        /// </summary>
        /// <param name="outerKey">検索する外側のキーを指定します。</param>
        /// <param name="innerKey">検索する内側のキーを指定します。</param>
        /// <param name="value">内側のキーが存在する場合は、取得または設定された値。そうでなければ、<paramref name="value"/> パラメーターの型の既定値。</param>
        /// <returns>内側のキーを値とともに見つけた場合は <see langword="true"/>、見つからない場合は <see langword="false"/>。</returns>
        public abstract bool TryGetValue(TOuterKey outerKey, TInnerKey innerKey, out TValue value);
        /// <summary>
        /// <paramref name="outerKey"/> パラメーターと <paramref name="innerKey"/> パラメーターで指定された要素に値を格納します。
        /// </summary>
        /// <param name="outerKey">値を設定する外側のキーを指定します。</param>
        /// <param name="innerKey">値を設定する内側のキーを指定します。</param>
        /// <param name="value">設定する値。</param>
        /// <exception cref="OverflowException">この型で格納できない値を挿入しようとしました。</exception>
        /// <exception cref="NotSupportedException">この型は読み取り専用です。</exception>
        /// <exception cref="ArgumentException">この型の格納ルールに接触しました。</exception>
        internal abstract void TrySetValue(TOuterKey outerKey, TInnerKey innerKey, TValue value);

        /// <summary>
        /// コレクションに含まれるキーの集合（<see cref="System.Tuple{T1, T2}"/>型にある集合）を取得します。
        /// </summary>
        public abstract IEnumerable<Tuple<TOuterKey, TInnerKey>> Indexes { get; }

        /// <summary>
        /// コレクションに含まれる要素の総数を取得します。
        /// </summary>
        public abstract int Dim { get; }

        /// <summary>
        /// このクラスの型を返します。
        /// </summary>
        /// <returns>このインスタンスの型を格納した、<see cref="TensorTypes"/>。</returns>
        internal abstract TensorTypes GetTensorType();

        /// <summary>
        /// Internal, so only types in this assembly can derive; the default is fixed for the
        /// lifetime of the instance.
        /// </summary>
        internal CrossDictionary(TValue @default)
        {
            this._default = @default;
        }

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="core">インスタンスの初期値を指定します。</param>
        /// <param name="innerFactory">新しい、内部キーコレクションのインスタンスを生成するメソッドを指定します。</param>
        /// <param name="default">コレクション内の各要素の既定値を指定します。</param>
        /// <returns>生成されたインスタンスが格納された、新しい、<see cref="CrossDictionary{TOuterKey, TInnerKey, TValue}"/></returns>
        public static CrossDictionary<TOuterKey, TInnerKey, TValue> Create(
            IDictionary<TOuterKey, IDictionary<TInnerKey, TValue>> core = null,
            Func<IDictionary<TInnerKey, TValue>> innerFactory = null,
            TValue @default = default
            )
        { return new CrossDictionaryImpl<TOuterKey, TInnerKey, TValue>(core, innerFactory, @default); }

        /// <summary>
        /// このインスタンスから選択された値を含む、新しいインスタンスを生成します。
        /// </summary>
        /// <typeparam name="TResult">戻り値の型を指定します。</typeparam>
        /// <param name="selector">値ごとに呼び出すメソッドを指定します。</param>
        /// <param name="default">戻り値の既定値を指定します。</param>
        /// <returns>生成されたインスタンスが格納された、新しい、<see cref="CrossDictionary{TOuterKey, TInnerKey, TResult}"/>。</returns>
        public CrossDictionary<TOuterKey, TInnerKey, TResult> SelectValues<TResult>(Func<TValue, TResult> selector, TResult @default = default)
        { return new CrossDictionarySelected<TOuterKey, TInnerKey, TResult, TValue>(this, selector, @default); }

        /// <summary>
        /// <paramref name="outerKey"/> パラメーターと <paramref name="innerKey"/> パラメーターで指定された要素を取得または設定します。
        /// </summary>
        /// <param name="outerKey">値を取得または設定する外側のキーを指定します。</param>
        /// <param name="innerKey">値を取得または設定する内側のキーを指定します。</param>
        /// <returns>内側のキーに関連付けられている値。キーが存在しない場合、コレクション内の各要素の既定値。</returns>
        /// <exception cref="OverflowException">この型で格納できない値を挿入しようとしました。</exception>
        /// <exception cref="NotSupportedException">この型は読み取り専用です。</exception>
        /// <exception cref="ArgumentException">この型の格納ルールに接触しました。</exception>
        public TValue this[TOuterKey outerKey, TInnerKey innerKey]
        {
            // A miss returns the stored instance default rather than default(TValue); e.g. after
            // Create(@default: -1), reading an unset pair gives -1, while ContainsKey for that
            // pair is false.
            get { TValue value; return TryGetValue(outerKey, innerKey, out value) ? value : _default; }
            // Writes go through TrySetValue, which in the shown implementation creates the inner
            // dictionary for a new outer key and overwrites any existing value.
            set { TrySetValue(outerKey, innerKey, value); }
        }
        /// <summary>
        /// 指定された値が値のコレクション内に含まれるかどうかを判断します。
        /// </summary>
        /// <param name="outerKey">この型に含まれていると推測される外側のキーを指定します。</param>
        /// <param name="innerKey">この型に含まれていると推測される内側のキーを指定します。</param>
        /// <returns>値を見つけた場合は <see langword="true"/>。それ以外の場合は<see langword="false"/>。</returns>
        public bool ContainsKey(TOuterKey outerKey, TInnerKey innerKey)
        {
            TValue value;
            // True only when the pair is stored, even if its stored value equals the default; the
            // looked-up value is discarded.
            return TryGetValue(outerKey, innerKey, out value);
        }

        /// <summary>
        /// Read-only through the interface; the tuple is split into its two items, so a null tuple
        /// throws before any lookup.
        /// </summary>
        TValue IKeyValueCollection<Tuple<TOuterKey, TInnerKey>, TValue>.this[Tuple<TOuterKey, TInnerKey> index]
        { get { return this[index.Item1, index.Item2]; } }

        TensorTypes IDimension.Type
        { get { return this.GetTensorType(); } }

        IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumeratorCore(); }
        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator() { return this.GetEnumeratorCore(); }
        /// <summary>
        /// Each value comes from a fresh indexer lookup for every key pair in Indexes order, so
        /// missing pairs never appear and each value costs a second dictionary lookup.
        /// </summary>
        private IEnumerator<TValue> GetEnumeratorCore() { return this.Indexes.Select(index => this[index.Item1, index.Item2]).GetEnumerator(); }

        /// <summary>
        /// オブジェクトの文字列表現を返します。
        /// </summary>
        /// <returns>オブジェクトの文字列表現を格納した、<see cref="System.String"/>。</returns>
        public sealed override string ToString()
        { return this.ToTypeString(); }
    }

    /// <summary>
    /// Concrete store: an outer dictionary whose values are inner dictionaries made by the factory.
    /// </summary>
    internal sealed class CrossDictionaryImpl<TOuterKey, TInnerKey, TValue> : CrossDictionary<TOuterKey, TInnerKey, TValue>, IComposite<IDictionary<TOuterKey, IDictionary<TInnerKey, TValue>>>
    {

        private readonly IDictionary<TOuterKey, IDictionary<TInnerKey, TValue>> _core;
        private readonly Func<IDictionary<TInnerKey, TValue>> _inner_factory;
        /// <summary>
        /// Returns the live outer dictionary, so changes made through it are seen by every member
        /// here.
        /// </summary>
        public IDictionary<TOuterKey, IDictionary<TInnerKey, TValue>> Base
        { get { return this._core; } }

        internal CrossDictionaryImpl(
            IDictionary<TOuterKey, IDictionary<TInnerKey, TValue>> core,
            Func<IDictionary<TInnerKey, TValue>> innerFactory,
            TValue @default
            )
            : base(@default)
        {
            // The caller's dictionary is kept by reference, not copied, so later changes to it
            // show up here; a null core starts an empty Dictionary.
            this._core = core ?? new Dictionary<TOuterKey, IDictionary<TInnerKey, TValue>>();
            // The factory decides each inner dictionary's type and key ordering; it is called for
            // every new outer key and once per GetInnerKeys call.
            this._inner_factory = innerFactory ?? (() => new Dictionary<TInnerKey, TValue>());
        }

        private IDictionary<TInnerKey, TValue> GetInner(TOuterKey outerKey, bool create)
        {
            IDictionary<TInnerKey, TValue> output;
            // An outer key mapped to null counts as missing; when create is set, the null entry is
            // replaced by a new inner dictionary.
            if (!(this._core.TryGetValue(outerKey, out output) && output != null))
                if (create)
                {
                    output = this._inner_factory();
                    // Storing the new inner dictionary lets later lookups and writes for this
                    // outer key reuse it.
                    this._core[outerKey] = output;
                }
                else return null;
            return output;
        }
        /// <summary>
        /// 格納された外側のキーセットを取得します。
        /// </summary>
        /// <returns>キーセットが格納されている、新しい配列。</returns>
        public override TOuterKey[] GetOuterKeys()
        {
            // Outer keys with an empty inner dictionary are still listed, although they add
            // nothing to Indexes, GetInnerKeys or Dim.
            return this._core.Where(pair => pair.Value != null).SelectKey().ToArray();
        }
        /// <summary>
        /// 格納された内側のキーセットを取得します。
        /// </summary>
        /// <returns>キーセットが格納されている、新しい配列。</returns>
        public override TInnerKey[] GetInnerKeys()
        {
            // A scratch dictionary from the factory removes inner keys repeated across outer keys
            // and orders them as that dictionary type does; e.g. A holding {x, y} and B holding
            // {y, z} give the three keys x, y, z. The stored values are only placeholders.
            var temp = this._inner_factory();
            foreach (var innerKey in this.Indexes.Select(index => index.Item2)) temp[innerKey] = this._default;
            return temp.Keys.ToArray();
        }
        /// <summary>
        /// 内側のキーに関連付けられている値を取得します。
        /// </summary>
        /// <param name="outerKey">検索する外側のキーを指定します。</param>
        /// <param name="innerKey">検索する内側のキーを指定します。</param>
        /// <param name="value">内側のキーが存在する場合は、取得または設定された値。そうでなければ、<paramref name="value"/> パラメーターの型の既定値。</param>
        /// <returns>内側のキーを値とともに見つけた場合は <see langword="true"/>、見つからない場合は <see langword="false"/>。</returns>
        public override bool TryGetValue(TOuterKey outerKey, TInnerKey innerKey, out TValue value)
        {
            var inner = this.GetInner(outerKey, false);
            if (inner == null)
            {
                // With no inner dictionary, the instance default is reported together with false.
                value = this._default;
                return false;
            }
            // If the inner dictionary exists but lacks the key, the out value is whatever that
            // dictionary gives on a miss, not _default; the indexer replaces it with _default
            // anyway.
            return inner.TryGetValue(innerKey, out value);
        }
        internal override void TrySetValue(TOuterKey outerKey, TInnerKey innerKey, TValue value)
        {
            var inner = this.GetInner(outerKey, true);
            // Overwrites an existing value for the pair, so writing the same pair twice keeps one
            // entry.
            inner[innerKey] = value;
        }
        /// <summary>
        /// 格納されたキーの集合（<see cref="System.Tuple{T1, T2}"/>型にある集合）を取得します。
        /// </summary>
        public override IEnumerable<Tuple<TOuterKey, TInnerKey>> Indexes
        {
            get
            {
                // Deferred query: _core is read anew on each enumeration, so the result reflects
                // writes made after the property was read.
                var output =
                    from pair in this._core
                    where pair.Value != null
                    from innerPair in pair.Value
                    let innerKey = innerPair.Key
                    select Tuple.Create(pair.Key, innerKey);
                return output;
            }
        }
        /// <summary>
        /// 格納された要素の総数を取得します。
        /// </summary>
        public override int Dim
        {
            get
            {
                // Counts stored pairs, not outer keys times inner keys; e.g. A holding {x, y} and
                // B holding {y} give 3.
                var output = this._core.SelectValue().Where(inner => inner != null).Select(inner => inner.Count).Sum();
                return output;
            }
        }
        internal override TensorTypes GetTensorType()
        {
            // The runtime type of the outer dictionary picks the storage flag. SortedDictionary is
            // checked first, then SortedList, and any other IDictionary falls to DictionaryMask.
            // Types derived from the two sorted classes also match.
            return TensorTypes.CrossDictionaryMask | (
                this._core is SortedDictionary<TOuterKey, IDictionary<TInnerKey, TValue>> ?
                TensorTypes.SortedDictionaryMask : (
                this._core is SortedList<TOuterKey, IDictionary<TInnerKey, TValue>> ?
                TensorTypes.SortedListMask :
                TensorTypes.DictionaryMask
                ));
        }
    }
}
