/*
 * Extension methods for sequences, lists, dictionaries and linked-list nodes. Most are thin
 * wrappers that forward to System.Linq and stay lazy like it. Distinct, SelectAll and
 * AfterAllItems are iterators that do nothing until enumerated, while MaxBy, MinBy, the AsList
 * methods and the snapshot conversions read the whole source when called. MaxBy and MinBy share
 * ExtremeBy and differ only in the sign they pass. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelsaVan.Numerics;

namespace PelsaVan
{
	/// <summary>
	/// シーケンスを扱う拡張メソッドを提供します。
	/// </summary>
	public static class Enumerable2
	{
		#region 要素の選択
		/// <summary>
		/// null でない要素を取得します。
		/// </summary>
		public static IEnumerable<T> Where<T>(this IEnumerable<T> source)
		{
			// T is unconstrained, so for a non-nullable value type `item != null` is always true
			// and every element is kept.
			return Enumerable.Where(source, item => item != null);
		}

		/// <summary>
		/// すべての要素が true であるかを取得します。
		/// </summary>
		public static bool All(this IEnumerable<bool> source)
		{
			// An empty sequence gives true, as Enumerable.All does.
			return Enumerable.All(source, value => value);
		}

		/// <summary>
		/// 指定した要素を除いたシーケンスを取得します。
		/// </summary>
		public static IEnumerable<T> Except<T>(this IEnumerable<T> source, T item)
		{
			// Enumerable.Except is a set operation, so repeated values that remain appear only
			// once: [a, a, b] minus b gives [a].
			return Enumerable.Except(source, new[] { item });
		}

		/// <summary>
		/// キーが重複しない要素を取得します。
		/// </summary>
		public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			// Uses the key type's default equality; the first element with each key wins and later
			// ones are skipped.
			var keys = new HashSet<TKey>();
			foreach (var item in source) {
				// HashSet.Add returns false for a key already seen, which filters the duplicate.
				if (keys.Add(keySelector(item))) {
					yield return item;
				}
			}
		}

		/// <summary>
		/// キーが最大の要素をすべて取得します。
		/// </summary>
		public static IEnumerable<T> MaxBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			// A sign of 1 keeps the comparer's order, so the largest keys win.
			return source.ExtremeBy(keySelector, 1);
		}

		/// <summary>
		/// キーが最小の要素をすべて取得します。
		/// </summary>
		public static IEnumerable<T> MinBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			// A sign of -1 reverses every comparison, so the same loop collects the smallest keys.
			return source.ExtremeBy(keySelector, -1);
		}

		/// <summary>
		/// Runs eagerly and returns a list holding all tied elements in source order; an empty
		/// source gives an empty list.
		/// </summary>
		private static IEnumerable<T> ExtremeBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, int sign)
		{
			var comparer = Comparer<TKey>.Default;
			var result = new List<T>();
			var extreme = default(TKey);
			foreach (var item in source) {
				var key = keySelector(item);
				// The Count check makes the first element win whatever default(TKey) is. Trace for
				// MaxBy on keys 3, 5, 5, 2: 3 starts [3]; 5 gives 1, so clear to [5]; the next 5
				// gives 0, so [5, 5]; 2 gives -1 and is skipped.
				var compared = result.Count == 0 ? 1 : comparer.Compare(key, extreme) * sign;
				if (compared > 0) {
					result.Clear();
					extreme = key;
				}
				// A tie (0) joins the current result without clearing it.
				if (compared >= 0) {
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>
		/// 最初の要素を取得します。要素がない場合は既定値を返します。
		/// </summary>
		public static T FirstOrDefault<T>(this IEnumerable<T> source, T defaultValue)
		{
			// Returns on the first iteration; the caller's default is used only when there are no
			// elements.
			foreach (var item in source) {
				return item;
			}
			return defaultValue;
		}

		/// <summary>
		/// 最後の要素を取得します。要素がない場合は既定値を返します。
		/// </summary>
		public static T LastOrDefault<T>(this IEnumerable<T> source, T defaultValue)
		{
			// Walks the whole sequence, so each element is read once and the last one read wins.
			var result = defaultValue;
			foreach (var item in source) {
				result = item;
			}
			return result;
		}
		#endregion

		#region 要素の追加
		/// <summary>
		/// シーケンスの末尾に要素を追加します。
		/// </summary>
		public static IEnumerable<T> ConcatItem<T>(this IEnumerable<T> source, params T[] items)
		{
			// The params array is appended lazily after the source.
			return Enumerable.Concat(source, items);
		}

		/// <summary>
		/// シーケンスの先頭に要素を追加します。
		/// </summary>
		public static IEnumerable<T> ConcatInFirst<T>(this IEnumerable<T> source, params T[] items)
		{
			// The items come first, then the source.
			return Enumerable.Concat(items, source);
		}

		/// <summary>
		/// 要素とその子孫の要素をすべて取得します。(一度現れた要素は繰り返しません)
		/// </summary>
		public static IEnumerable<T> SelectAll<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> childrenSelector)
		{
			// Walks breadth-first and tracks visited items by default equality, so cycles end and
			// shared descendants appear once.
			var visited = new HashSet<T>();
			var queue = new Queue<T>(source);
			while (queue.Count > 0) {
				var item = queue.Dequeue();
				// An item reached a second time is skipped, and its children are not asked for
				// again.
				if (!visited.Add(item)) {
					continue;
				}
				// Yields before reading the children, so a consumer that stops early avoids
				// calling childrenSelector on the rest.
				yield return item;
				foreach (var child in childrenSelector(item)) {
					queue.Enqueue(child);
				}
			}
		}

		/// <summary>
		/// 各シーケンスから一つずつ要素を選んだ組み合わせをすべて取得します。
		/// </summary>
		public static IEnumerable<IEnumerable<T>> ZipCross<T>(this IEnumerable<IEnumerable<T>> source)
		{
			// Starts from one empty combination. With {1, 2} and {3, 4} the result is [1,3],
			// [1,4], [2,3], [2,4]. An empty source gives one empty combination, and any empty
			// inner sequence gives none.
			IEnumerable<IEnumerable<T>> result = new[] { Enumerable.Empty<T>() };
			foreach (var items in source) {
				// SelectMany runs only when the result is enumerated, so each lambda must keep
				// this iteration's sequence; the local copy holds it. Inner sequences are read
				// again on every enumeration.
				var current = items;
				result = result.SelectMany(head => current.Select(item => head.ConcatItem(item)));
			}
			return result;
		}
		#endregion

		#region 組
		/// <summary>
		/// 要素をキー、選択した値を値とする組を取得します。
		/// </summary>
		public static IEnumerable<KeyValuePair<T, TValue>> ZipValue<T, TValue>(this IEnumerable<T> source, Func<T, TValue> valueSelector)
		{
			return source.Select(item => new KeyValuePair<T, TValue>(item, valueSelector(item)));
		}

		/// <summary>
		/// 要素をキー、選択した値を値とする組を取得します。
		/// </summary>
		public static IEnumerable<KeyValuePair<T, TValue>> ZipValue<T, TValue>(this IEnumerable<T> source, Func<T, int, TValue> valueSelector)
		{
			// The index from Select starts at 0.
			return source.Select((item, index) => new KeyValuePair<T, TValue>(item, valueSelector(item, index)));
		}

		/// <summary>
		/// 選択したキーをキー、要素を値とする組を取得します。
		/// </summary>
		public static IEnumerable<KeyValuePair<TKey, T>> ZipKey<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			return source.Select(item => new KeyValuePair<TKey, T>(keySelector(item), item));
		}

		/// <summary>
		/// keys の要素をキー、要素を値とする組を取得します。
		/// </summary>
		public static IEnumerable<KeyValuePair<TKey, T>> ZipKey<T, TKey>(this IEnumerable<T> source, IEnumerable<TKey> keys)
		{
			// Zip stops at the shorter of the two sequences.
			return source.Zip(keys, (item, key) => new KeyValuePair<TKey, T>(key, item));
		}

		/// <summary>
		/// 組のキーを取得します。
		/// </summary>
		public static IEnumerable<TKey> SelectKey<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source)
		{
			return source.Select(pair => pair.Key);
		}

		/// <summary>
		/// 組の値を取得します。
		/// </summary>
		public static IEnumerable<TValue> SelectValue<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source)
		{
			return source.Select(pair => pair.Value);
		}

		/// <summary>
		/// 組のキーを変換します。
		/// </summary>
		public static IEnumerable<KeyValuePair<TNewKey, TValue>> SelectKeys<TKey, TValue, TNewKey>(this IEnumerable<KeyValuePair<TKey, TValue>> source, Func<TKey, TNewKey> keySelector)
		{
			return source.Select(pair => new KeyValuePair<TNewKey, TValue>(keySelector(pair.Key), pair.Value));
		}

		/// <summary>
		/// 組のキーを変換します。
		/// </summary>
		public static IEnumerable<KeyValuePair<TNewKey, TValue>> SelectKeys<TKey, TValue, TNewKey>(this IEnumerable<KeyValuePair<TKey, TValue>> source, Func<TKey, TValue, int, TNewKey> keySelector)
		{
			return source.Select((pair, index) => new KeyValuePair<TNewKey, TValue>(keySelector(pair.Key, pair.Value, index), pair.Value));
		}

		/// <summary>
		/// 組から辞書を作成します。
		/// </summary>
		public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source, IEqualityComparer<TKey> comparer = null)
		{
			// A repeated key throws ArgumentException; a null comparer means default key equality.
			return Enumerable.ToDictionary(source, pair => pair.Key, pair => pair.Value, comparer);
		}

		/// <summary>
		/// 外側の要素ごとに、キーが一致する組の値をまとめます。
		/// </summary>
		public static IEnumerable<IGrouping<TOuter, TValue>> GroupJoin<TOuter, TValue>(this IEnumerable<TOuter> outer, IEnumerable<KeyValuePair<TOuter, TValue>> pairs)
		{
			// Outer items with no matching pair still get a group, which is empty.
			return Enumerable.GroupJoin(outer, pairs, item => item, pair => pair.Key, (item, matched) => (IGrouping<TOuter, TValue>)new Grouping<TOuter, TValue>(item, matched.SelectValue()));
		}

		/// <summary>
		/// A minimal IGrouping that keeps a reference to the element sequence and enumerates it on
		/// demand.
		/// </summary>
		private sealed class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
		{
			private readonly TKey _key;
			private readonly IEnumerable<TElement> _elements;

			public Grouping(TKey key, IEnumerable<TElement> elements)
			{
				this._key = key;
				this._elements = elements;
			}

			public TKey Key
			{
				get { return this._key; }
			}

			public IEnumerator<TElement> GetEnumerator()
			{
				return this._elements.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}
		}

		/// <summary>
		/// 要素とインデックスの組を取得します。
		/// </summary>
		public static IEnumerable<Indexed<T>> Indexed<T>(this IEnumerable<T> source)
		{
			// The zero-based index is passed first, then the element.
			return source.Select((item, index) => new Indexed<T>(index, item));
		}
		#endregion

		#region 変換
		/// <summary>
		/// 配列を作成します。
		/// </summary>
		public static T[] ToArrayCast<T>(this IEnumerable<T> source)
		{
			return Enumerable.ToArray(source);
		}

		/// <summary>
		/// 読み取り専用コレクションを作成します。
		/// </summary>
		public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IList<T> source)
		{
			return new ReadOnlyCollection<T>(source);
		}

		/// <summary>
		/// 現在の要素を列挙するシーケンスを取得します。(元のコレクションの後の変更は反映されません)
		/// </summary>
		public static IEnumerable<T> ToEnumerable<T>(this IEnumerable<T> source)
		{
			// Copying to an array makes later changes to the source invisible to the caller.
			return Enumerable.ToArray(source);
		}

		/// <summary>
		/// 要素の文字列表現を取得します。
		/// </summary>
		public static IEnumerable<string> ToStrings<T>(this IEnumerable<T> source)
		{
			// Null elements map to null strings instead of throwing on ToString.
			return source.Select(item => item == null ? null : item.ToString());
		}
		#endregion

		#region リスト
		/// <summary>
		/// 二つのリストを連結したリストを作成します。
		/// </summary>
		public static IList<T> ConcatAsList<T>(this IList<T> first, IList<T> second)
		{
			// Each AsList method builds a new List; the inputs are not changed.
			return Enumerable.Concat(first, second).ToList();
		}

		/// <summary>
		/// 先頭から指定数の要素のリストを作成します。
		/// </summary>
		public static IList<T> TakeAsList<T>(this IList<T> source, int count)
		{
			return Enumerable.Take(source, count).ToList();
		}

		/// <summary>
		/// 先頭から指定数の要素を除いたリストを作成します。
		/// </summary>
		public static IList<T> SkipAsList<T>(this IList<T> source, int count)
		{
			return Enumerable.Skip(source, count).ToList();
		}

		/// <summary>
		/// 各要素を変換したリストを作成します。
		/// </summary>
		public static IList<TResult> SelectAsList<T, TResult>(this IList<T> source, Func<T, TResult> selector)
		{
			return Enumerable.Select(source, selector).ToList();
		}

		/// <summary>
		/// 指定したキーの値を変更した辞書を作成します。(元の辞書は変更しません)
		/// </summary>
		public static IDictionary<TKey, TValue> ChangeElementAt<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			// A Dictionary source keeps its comparer in the copy. Any other IDictionary gets
			// default key equality, so a case-insensitive map can change which keys collide.
			var result = new Dictionary<TKey, TValue>(dictionary, dictionary is Dictionary<TKey, TValue> source ? source.Comparer : null);
			// Adds the key if it is missing and overwrites it otherwise.
			result[key] = value;
			return result;
		}

		/// <summary>
		/// 配列を並べ替えます。
		/// </summary>
		public static void Sort<T>(this T[] array, Comparison<T> comparison)
		{
			Array.Sort(array, comparison);
		}
		#endregion

		#region 連結リスト
		/// <summary>
		/// ノードより後のノードを列挙します。(次のノードを先に取得するので、返したノードは削除できます)
		/// </summary>
		public static IEnumerable<LinkedListNode<T>> AfterAllItems<T>(this LinkedListNode<T> node)
		{
			// The starting node itself is never yielded.
			var next = node.Next;
			while (next != null) {
				var current = next;
				next = current.Next;
				yield return current;
			}
		}

		/// <summary>
		/// ノードをリストから削除します。
		/// </summary>
		public static void Remove<T>(this LinkedListNode<T> node)
		{
			// A node not in a list has a null List, which throws NullReferenceException here.
			node.List.Remove(node);
		}

		/// <summary>
		/// ノードより後のノードをすべてリストから削除します。
		/// </summary>
		public static void RemoveAfterAll<T>(this LinkedListNode<T> node)
		{
			var list = node.List;
			// Removes node.Next again and again until the node is the last one; the node itself
			// stays.
			while (node.Next != null) {
				list.Remove(node.Next);
			}
		}
		#endregion

		#region 実行
		/// <summary>
		/// 各要素に対して処理を実行します。
		/// </summary>
		public static void Eval<T>(this IEnumerable<T> source, Action<T> action)
		{
			// Runs at once, not lazily, and stops on the first exception from action.
			foreach (var item in source) {
				action(item);
			}
		}
		#endregion
	}
}
