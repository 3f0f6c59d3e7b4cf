/*
 * Tests one item against a predicate: Check gives Match when the predicate accepts the item and
 * MissMatch otherwise. Reset and SetStateMatched do nothing, so this pattern keeps no state
 * between attempts. Derived patterns override CheckCore or Check to add ranges or recorded items.
 */
using PelsaVan.ComponentModel;
using System;

namespace PelsaVan.Linq {
	/// <summary> (non element) a matching pattern. </summary>
	/// <typeparam name="T"> Generic type parameter. </typeparam>
	internal class MatchingPattern<T> : PelsaVanCore.NonElement, IMatchingPattern<T> {
		readonly Predicate<T> _item_checker;

		public MatchingPattern(Predicate<T> itemChecker) {
			Checker.ArgumentNotNull(itemChecker);
			_item_checker = itemChecker;
		}

		public virtual void Reset() { }
		public virtual void SetStateMatched(bool matched, int patternInnerIndex) { }

		public virtual PatternMatchingResult Check(int patternInnerIndex, int patternIndex, int itemIndex, T item) {
			return CheckCore(patternInnerIndex, patternIndex, itemIndex, item) ? PatternMatchingResult.Match : PatternMatchingResult.MissMatch;
		}

		protected virtual bool CheckCore(int patternInnerIndex, int patternIndex, int itemIndex, T item) {
			return _item_checker(item);
		}

		public sealed override string ToString() { return this.ToTypeString(); }
	}
}
