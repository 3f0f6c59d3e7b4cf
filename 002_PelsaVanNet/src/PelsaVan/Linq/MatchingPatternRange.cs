/*
 * Extends the single-item pattern to a run of minLength to maxLength consecutive items. Check
 * reports whether the run must go on, may end, must end or has failed.
 */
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

			// Both are stored minus one so they compare directly with the zero-based inner index.
			// For example, min 2 and max 3 give Continue at index 0, MatchOrContinue
			// (ContinueOrMatch when greedy) at 1, and Match at 2.
			_min = minLength - 1; _max = maxLength - 1;
			_greed_mode = greedMode;
		}

		public override PatternMatchingResult Check(int patternInnerIndex, int patternIndex, int itemIndex, T item) {
			// When the first item fails and the minimum is zero, the result is Skip, so the run
			// may be empty.
			return !CheckCore(patternInnerIndex, patternIndex, itemIndex, item)
				? (_min == -1 && patternInnerIndex == 0 ? PatternMatchingResult.Skip : PatternMatchingResult.MissMatch)
				: (_min <= patternInnerIndex
					? (_max < patternInnerIndex ? PatternMatchingResult.MissMatch
						: (_max == patternInnerIndex ? PatternMatchingResult.Match
							: (_greed_mode ? PatternMatchingResult.ContinueOrMatch : PatternMatchingResult.MatchOrContinue)))
					: PatternMatchingResult.Continue);
		}
	}
}
