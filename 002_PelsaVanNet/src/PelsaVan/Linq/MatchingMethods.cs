using PelsaVan.ComponentModel;
using PelsaVan.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelsaVan.Linq {
	/// <summary> MatchingMethods class. </summary>
	public static class MatchingMethods {
		#region equality

		/// <summary>
		/// Determines whether the specified System.Object instances are considered equal.
		/// same as System.Object.Equals(System.Object, System.Object)
		/// </summary>
		/// <param name="objA">The first object.</param>
		/// <param name="objB">The second object.</param>
		/// <returns>true if the objects are considered equal; otherwise, false.</returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static new bool Equals(object objA, object objB) { return object.Equals(objA, objB); }

		/// <summary>
		/// Same as object.ReferenceEquals(object, object)
		/// Determines whether the specified System.Object instances are the same instance.
		/// </summary>
		/// <param name="objA">The first object. </param>
		/// <param name="objB">The second object. </param>
		/// <returns>true if objA is the same instance as objB or if both are null; otherwise, false.</returns>
		/// <remarks>
		/// The ReferenceEquals method returns true if the two specified object references point to the
		/// same object; otherwise, it returns false.
		/// The ReferenceEquals method ignores object equality operators.
		/// You should use ReferenceEquals only to determine whether two references to reference types
		/// refer to the same object instance.
		/// Use it when the reference type's equality operator has been (re)defined
		/// and you need to check reference equality.
		/// </remarks>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static new bool ReferenceEquals(object objA, object objB) {
			return object.ReferenceEquals(objA, objB);
		}

		#endregion equality

		#region PatternMarching

		/// <summary> <T>pattern matching. </T></summary>
		/// <typeparam name="T"> Generic type parameter. </typeparam>
		/// <param name="items"> The items to act on.</param>
		/// <param name="patterns"> The patterns.</param>
		/// <param name="comparer"> The comparer.</param>
		/// <param name="wildcards"> The wildcards.</param>
		/// <param name="option">[optional] (default is PatternMatchingOption.DeepDistinctRange)</param>
		/// <returns>The enumerator pattern matching&lt; t&gt; (this System.Collections.Generic.IEnumerable&lt; T&gt; items,
		/// System.Collections.Generic.IEnumerable&lt; T&gt; patterns, System.Collections.Generic.IEqualityComparer&lt; T&gt; comparer,
		/// System.Collections.Generic.IEnumerable&lt; T&gt; wildcards, PatternMatchingOption option = PatternMatchingOption.
		/// DeepDistinctRange)</returns>
		public static IEnumerable<Tuple<T[], IDictionary<T, List<T>>>> PatternMatching<T>(
			this IEnumerable<T> items, IEnumerable<T> patterns, IEqualityComparer<T> comparer,
			IEnumerable<T> wildcards, PatternMatchingOption option = PatternMatchingOption.DeepDistinctRange) {
			Checker.ArgumentNotNull(patterns);
			Checker.ArgumentNotNull(comparer);
			Checker.ArgumentNotNull(wildcards);

			return items.PatternMatching(patterns.ZipKey(
				item => wildcards.Contains(item, comparer) ? MatchingPatternTypes.Any : MatchingPatternTypes.Equal),
				comparer, option);
		}

		/// <summary> <T>PatternMatching. </T></summary>
		/// <typeparam name="T"> Generic type parameter. </typeparam>
		/// <param name="items"> The items to act on.</param>
		/// <param name="patterns"> The patterns.</param>
		/// <param name="comparer"> The comparer.</param>
		/// <param name="option">[optional] (default is PatternMatchingOption.DeepDistinctRange)</param>
		/// <returns>The enumerator pattern marching&lt; t&gt; (this System.Collections.Generic.IEnumerable&lt; T&gt; items, System.
		/// Collections.Generic.IEnumerable&lt; System.Collections.Generic.KeyValuePair&lt; MatchingPatternTypes, T&gt;&gt; patterns,
		/// System.Collections.Generic.IEqualityComparer&lt; T&gt; comparer, PatternMatchingOption option = PatternMatchingOption.DeepDistinctRange)</returns>
		public static IEnumerable<Tuple<T[], IDictionary<T, List<T>>>> PatternMatching<T>(
			this IEnumerable<T> items, IEnumerable<KeyValuePair<MatchingPatternTypes, T>> patterns,
			IEqualityComparer<T> comparer, PatternMatchingOption option = PatternMatchingOption.DeepDistinctRange) {
			Checker.NotNull(items);
			Checker.ArgumentNotNull(patterns);
			Checker.ArgumentNotNull(comparer);

			// One dictionary is shared by all wildcard patterns and keyed with the comparer.
			// Wildcards that are equal under the comparer record into the same list.
			var data = new Dictionary<T, List<T>>(comparer);
			var patternItems = patterns.Select(pattern => comparer.MakePattern(pattern.Value, pattern.Key, data)).ToArray();
			// ToArray and ToDictionary build the result now. The shared result list and the
			// captured data are rolled back or cleared right after this callback returns.
			return items.PatternMatching(patternItems, (matched_pattern, matched_data) => Tuple.Create<T[], IDictionary<T, List<T>>>(matched_pattern.ToArray(),
				matched_data.Where(obj => obj is KeyValuePair<T, List<T>>).Cast<KeyValuePair<T, List<T>>>().Distinct().ToDictionary<T, List<T>>(null)), option);
		}

		/// <summary>
		/// An AnyItem type turns the pattern item into a key into the shared data dictionary, so
		/// the item itself is never compared. Every other type matches by comparer equality.
		/// </summary>
		private static IMatchingPattern<T> MakePattern<T>(this IEqualityComparer<T> comparer, T item,
			MatchingPatternTypes type = MatchingPatternTypes.Equal, Dictionary<T, List<T>> data = null) {
			// Bit n of the type allows n repetitions. For example, with bits 2 and 4 set the
			// pattern takes 2 to 4 items.
			var min = type.MinLength();
			var max = type.MaxLength();
			var greed_mode = (type & MatchingPatternTypes.RepeatAsLong) == MatchingPatternTypes.RepeatAsLong;

			// A capturing pattern is built only when a data dictionary is supplied. Otherwise even
			// an AnyItem type falls back to equality with the item.
			if (data != null && (type & MatchingPatternTypes.AnyItem) == MatchingPatternTypes.AnyItem) {
				return ((Predicate<T>)(_ => true)).MakePattern(data, item, comparer, min, max, greed_mode);
			} else {
				return ((Predicate<T>)(x => comparer.Equals(x, item))).MakePattern(min, max, greed_mode);
			}
		}

		/// <summary>
		/// A one-to-one length gets the plain single-item pattern. Any other length needs the range
		/// pattern's Continue and Skip results.
		/// </summary>
		private static IMatchingPattern<T> MakePattern<T>(this Predicate<T> itemChecker, int minLength = 1, int maxLength = 1, bool greedMode = false) {
			if (minLength == 1 && maxLength == 1) {
				return new MatchingPattern<T>(itemChecker);
			}
			return new MatchingPatternRange<T>(itemChecker, minLength, maxLength, greedMode);
		}

		private static IMatchingPattern<T> MakePattern<T, TKey>(this Predicate<T> itemChecker, Dictionary<TKey, List<T>> data, TKey key, IEqualityComparer<T> comparer, int minLength = 1, int maxLength = 1, bool greedMode = false) {
			Checker.ArgumentNotNull(data);

			return new MatchingPatternData<T, TKey>(itemChecker, data, key, comparer, minLength, maxLength, greedMode);
		}

		/// <summary>
		/// Returns the index of the lowest set bit among the first nine (1 through 256). With none
		/// set it returns int.MaxValue.
		/// </summary>
		private static int MinLength(this MatchingPatternTypes type) {
			var length = 0; var types = (int)type;
			for (var i = 1; i <= 256; i <<= 1) {
				if ((types & i) == i) { return length; }
				length++;
			}
			return int.MaxValue;
		}

		private static int MaxLength(this MatchingPatternTypes type) {
			// When Repeat8OrMore is fully set, there is no upper bound. Otherwise the highest set
			// bit among the first eight gives the maximum.
			if ((type & MatchingPatternTypes.Repeat8OrMore) == MatchingPatternTypes.Repeat8OrMore) {
				return int.MaxValue;
			}
			var length = 7; var types = (int)type;
			for (var i = 128; i > 0; i >>= 1) {
				if ((types & i) == i) { return length; }
				length--;
			}
			return int.MaxValue;
		}

		/// <summary> <T>PatternMatching</T>. </summary>
		/// <typeparam name="T"> Generic type parameter. </typeparam>
		/// <typeparam name="TResult">Type of the result.</typeparam>
		/// <param name="items"> The items to act on.</param>
		/// <param name="itemPattern"> The item pattern.</param>
		/// <param name="resultSelector"> The result selector.</param>
		/// <param name="option">[optional] (default is PatternMatchingOption.DeepDistinctRange)</param>
		/// <returns>The enumerator pattern marching&lt; t&gt; (this System.Collections.Generic.IEnumerable&lt; T&gt; items, System.
		/// Collections.Generic.IEnumerable&lt; IMatchingPattern&lt; T&gt;&gt; itemPattern, System.Func&lt;System.Collections.Generic.
		/// IEnumerable&lt; T&gt;, System.Collections.Generic.IEnumerable&lt;object&gt;, TResult&gt; resultSelector, PatternMatchingOption
		/// option = PatternMatchingOption.DeepDistinctRange)</returns>
		public static IEnumerable<TResult> PatternMatching<T, TResult>(this IEnumerable<T> items,
			IEnumerable<IMatchingPattern<T>> itemPattern, Func<IEnumerable<T>, IEnumerable<object>, TResult> resultSelector,
			PatternMatchingOption option = PatternMatchingOption.DeepDistinctRange) {
			Checker.ArgumentNotNull(items);
			Checker.ArgumentNotNull(itemPattern);

			var capacity = 1;
			var single_result = true;
			var use_copy_items = true;

			// DeepDistinctRange gives one result per match and resumes after the matched range.
			// DeepDistinctStartItem gives one result per start item, so matches may overlap. Any
			// other option keeps every alternative found from each start item.
			switch (option) {
				case PatternMatchingOption.DeepDistinctRange: use_copy_items = false; break;
				case PatternMatchingOption.DeepDistinctStartItem: break;
				default:
					single_result = false; capacity = 16;
					break;
			}

			var items_itr = items.GetNodeIterator();
			var patterns = itemPattern.Where().ToArray();
			var result = new LinkedList<T>();
			var data_patterns = patterns.Select(pattern => pattern as IMatchingPatternData<T>).Where().ToArray();
			// This reads the shared result list and the data patterns at call time. It must run at
			// the moment of a match, before backtracking changes them.
			Func<TResult> make_result = () => resultSelector(result.ToEnumerable(), data_patterns.Select(data => data.GetPatternItems()));
			return PatternMatchingCore(single_result, use_copy_items, items_itr, patterns, result, capacity, make_result);
		}

		private static IEnumerable<TResult> PatternMatchingCore<T, TResult>(
			bool single_result, bool use_copy_items, NodeIterator<T> items_itr,
			IMatchingPattern<T>[] patterns, LinkedList<T> result,
			int capacity, Func<TResult> make_result) {
			// Results are buffered per start item and yielded only after the search from that item
			// ends. The shared state is reused for the next start item.
			var result_queue = new Queue<TResult>(capacity);
			Action addResult = () => result_queue.Enqueue(make_result());

			// Look iterator movement state
			var patternsItr = patterns.GetNodeIterator();
			while (true) {
				result.Clear();
				result_queue.Clear();
				// All patterns are reset before each start item, so captures and matched state
				// from the previous attempt do not carry over.
				foreach (var pattern in patterns) { pattern.Reset(); }

				// reset patterns pointer
				if (!patternsItr.Reset() || items_itr.Index == int.MaxValue) break;

				var start = items_itr.StartsAtCurrent();
				PatternMatchingCore(addResult, result, 0, ref start, patternsItr, single_result);
				// Without overlap, the next search continues from where the match ended; the
				// MoveNext below then steps past its last item.
				if (!use_copy_items && result_queue.Count > 0) { items_itr = start; }
				foreach (var item in result_queue) {
					yield return item;
				}
				if (!items_itr.MoveNext()) break;
			}
		}

		private static bool PatternMatchingCore<T>(Action addResult, LinkedList<T> result,
			int patternInner, ref NodeIterator<T> item, NodeIterator<IMatchingPattern<T>> pattern, bool singleResult) {
			while (true) {
				// Ambiguous results first try the preferred branch recursively on copied
				// iterators. MatchOrContinue prefers the next pattern, and ContinueOrMatch prefers
				// staying on this pattern.
				var checkResult = pattern.Current.Check(patternInner, pattern.Index, item.Index, item.Current);

				// This is captured before the item is appended, so a rollback removes this item
				// and everything after it.
				var last = result.Last;
				if (checkResult == PatternMatchingResult.MatchOrContinue || checkResult == PatternMatchingResult.ContinueOrMatch) {
					var nextPattern = checkResult == PatternMatchingResult.MatchOrContinue;
					if (nextPattern) {
						pattern.Current.SetStateMatched(true, patternInner);
					}

					result.AddLast(item.Current);
					var itemNextItr = item.StartsAtCurrent();
					var patternNextItr = pattern.StartsAtCurrent();
					if (nextPattern) {
						if (!patternNextItr.MoveNext()) {
							// All pattern in match then the item's cusorsor stops.
							addResult();
							return true;
						}
					}

					if (!itemNextItr.MoveNext()) { return false; }
					var confirmed = PatternMatchingCore(addResult, result, nextPattern ? 0 : patternInner + 1, ref itemNextItr, patternNextItr, singleResult);
					if (confirmed) {
						if (singleResult) {
							// In single-result mode, the caller adopts the position where the
							// confirmed match ended.
							item = itemNextItr;
							return true;
						}
					}

					// This rolls back the failed or already reported branch: later patterns are
					// reset, the result list is truncated, and this pattern is unmarked. The
					// switch below then takes the other branch.
					patternNextItr.Reset();
					patternNextItr.AfterAllItems().Eval(p => p.Reset());
					if (last == null) result.Clear(); else last.RemoveAfterAll();
					pattern.Current.SetStateMatched(false, patternInner);
				}
				switch (checkResult) {
					// Skip is a zero-length match of an optional pattern. It moves to the next
					// pattern without consuming the item.
					case PatternMatchingResult.Skip:
						pattern.Current.SetStateMatched(true, patternInner);
						if (!pattern.MoveNext()) {
							addResult();
							return true;
						}
						patternInner = 0;
						continue;
					case PatternMatchingResult.Continue:
					case PatternMatchingResult.MatchOrContinue:
						result.AddLast(item.Current);
						if (!item.MoveNext()) { return false; }
						patternInner++;
						continue;
					case PatternMatchingResult.Match:
					case PatternMatchingResult.ContinueOrMatch:
						pattern.Current.SetStateMatched(true, patternInner);

						result.AddLast(item.Current);
						if (!pattern.MoveNext()) {
							// All pattern matched.
							addResult(); return true;
						}

						if (!item.MoveNext()) { return false; }
						patternInner = 0; continue;
				}
				// MissMatch, or any unhandled result, ends this branch without a match.
				break;
			}
			return false;
		}

		/// <summary>
		/// Each test checks a single flag, so any result value that contains that bit counts.
		/// </summary>
		internal static bool Match(this PatternMatchingResult result) { return (result & PatternMatchingResult.Match) != 0; }
		internal static bool NextPattern(this PatternMatchingResult result) { return (result & PatternMatchingResult.Skip) != 0; }
		internal static bool NextItem(this PatternMatchingResult result) { return (result & PatternMatchingResult.Continue) != 0; }

		#endregion PatternMarching
	}
}
