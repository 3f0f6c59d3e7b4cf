using PelsaVan.ComponentModel;
using System;

namespace PelsaVan.Linq {
	/// <summary> (non element) a matching pattern range. </summary>
	/// <typeparam name="T"> Generic type parameter. </typeparam>
	internal class MatchingPatternRange<T> : MatchingPattern<T> {
		readonly int _min;
		readonly int _max;
		readonly bool _greed_mode;

		public MatchingPatternRange(Predicate<T> itemChecker, int minLength, int maxLength, bool greedMode)
			: base(itemChecker) {
			Checker.ArgumentTrue(0 <= minLength);
			Checker.ArgumentTrue(1 <= maxLength);
			Checker.ArgumentTrue(minLength <= maxLength);

			_min = minLength - 1; _max = maxLength - 1;
			_greed_mode = greedMode;
		}

		public override PatternMatchingResult Check(int patternInnerIndex, int patternIndex, int itemIndex, T item) {
			return (PatternMatchingResult)(!CheckCore(patternInnerIndex, patternIndex, itemIndex, item)
				? (_min == -1 && patternInnerIndex == 0 ? 1 : 0)
				: (_min <= patternInnerIndex ? (_max < patternInnerIndex ? 0 : (_max == patternInnerIndex ? 2 : (_greed_mode ? 7 : 6))) : 4));
		}
	}
}
