/*
 * Records the items a range pattern matches in a dictionary entry under its key, then makes later
 * items repeat them. In its first pass it checks items with the predicate and adds each accepted
 * one to the list. Once it is marked matched, it compares each item with the recorded item at the
 * same inner position. GetPatternItems returns the list paired with its key.
 */
using PelsaVan.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelsaVan.Linq {
	/// <summary> (non element) a matching pattern data. </summary>
	/// <typeparam name="T"> Generic type parameter. </typeparam>
	internal class MatchingPatternData<T, TKey> : MatchingPatternRange<T>, IMatchingPatternData<T> {
		readonly IEqualityComparer<T> _comparer;
		readonly Dictionary<TKey, List<T>> _data;
		readonly TKey _key;
		bool _first_time = true;

		public MatchingPatternData(Predicate<T> itemChecker, Dictionary<TKey, List<T>> data, TKey key,
			IEqualityComparer<T> comparer, int minLength, int maxLength, bool greedMode)
			: base(itemChecker, minLength, maxLength, greedMode) {
			Checker.ArgumentNotNull(data);
			Checker.ArgumentNotNull(comparer);
			_comparer = comparer; _data = data; _key = key;
		}

		protected override bool CheckCore(int patternInnerIndex, int patternIndex,
			int itemIndex, T item) {
			// After the first pass, a missing, null or too short list counts as a mismatch.
			if (_first_time) {
				return base.CheckCore(patternInnerIndex, patternIndex, itemIndex, item);
			} else if (!_data.ContainsKey(_key) || _data[_key] == null ||
				_data[_key].Count <= patternInnerIndex) {
				return false;
			} else {
				return _comparer.Equals(item, _data[_key][patternInnerIndex]);
			}
		}

		public override PatternMatchingResult Check(int patternInnerIndex, int patternIndex,
			int itemIndex, T item) {
			var result = base.Check(patternInnerIndex, patternIndex, itemIndex, item);
			if (result != PatternMatchingResult.MissMatch) {
				if (!_data.ContainsKey(_key)) { Reset(); }
				_data[_key] = _data[_key] ?? new List<T>();

			}
			if (_first_time && (result.Match() || result.NextItem())) { _data[_key].Add(item); }
			return result;
		}

		public override void SetStateMatched(bool matched, int patternInnerIndex) {
			// Undoing a match trims the list to patternInnerIndex + 1 items, so index 1 keeps two.
			_first_time = !matched;
			if (!matched && _data.ContainsKey(_key) && _data[_key] != null) {
				_data[_key] = _data[_key].Take(patternInnerIndex + 1).ToList();
			}
		}

		public override void Reset() { _data[_key] = null; _first_time = true; }

		public object GetPatternItems() {
			return !_data.ContainsKey(_key) ? null : (object)_data[_key].Cash().WithKey(_key);
		}
	}
}
