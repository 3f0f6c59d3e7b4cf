/*
 * Wraps an immutable origin text and maps character indexes to line numbers through a lazily built
 * table of line start positions. StringSource can cut the origin into StringEditSource views, each
 * carrying a limited window and an inner selection inside that window. Both kept as ranges in
 * origin coordinates. Derived views share the origin string and any line table already built,
 * passed along by the protected copy constructor. Edits never change a source. They return
 * StringChangedRanges built against the origin, or null when nothing would change.
 */
namespace PelsaVan.Text {
    using global::PelsaVan;
    using static global::PelsaVan.ComponentModel.PelsaVanCore;
    using global::System;
    using global::System.Linq;
    using global::System.Text.RegularExpressions;

    public class StringSource : ElementValue<StringSource> {
        #region LineStartIndexes
        /// <summary>
        /// Cache of the start index of each origin line, built on first use and shared with views
        /// copied from this source.
        /// </summary>
        private int[] _line_start_indexes;
        private readonly string _origin;
        /// <summary>
        /// Turns the lengths of the split pieces into starting offsets: after the exchange, xs[i]
        /// holds the running total and sum holds the piece length, which is then added back. Pieces
        /// of lengths 3 and 2 give [0, 3].
        /// </summary>
        private static int[] CreateLineStartIndexes(string text) {
            var xs = text.Split("\n", StringSplitAdditionalOptions.SeparateAfter).Select(line => line.Length).ToArray();
            var sum = 0;
            for (var i = 0; i < xs.Length; i++) {
                TypeInference.Swap(ref xs[i], ref sum);
                sum += xs[i];
            }
            return xs;
        }
        private int[] LineStartIndexesOfOrigin {
            get { return _line_start_indexes = _line_start_indexes ?? CreateLineStartIndexes(_origin); }
        }
        public int LineInOrigin(int indexOfOrigin) {
            // An index equal to the length is accepted, so the position just past the last
            // character still maps to the last line.
            if (indexOfOrigin < 0 || (_origin.Length < indexOfOrigin)) {
                return -1;
            }
            var lsi = LineStartIndexesOfOrigin;
            var length = lsi.Length <= 1 ? 1 : (BitLogic.Log2(lsi.Length - 1) + 1);
            var index = 0;
            for (var i = 1 << length; i > 0 ; i >>= 1) {
                var ii = index + i;
                if (ii < lsi.Length && lsi[ii] <= indexOfOrigin) {
                    index = ii;
                }
            }
            return index;
        }
        #endregion LineStartIndexes
        public string Origin { get { return _origin; } }
        public int LineCountInOrigin { get { return LineStartIndexesOfOrigin.Length; } }
        public IndexRange LineRangeInOrigin(int lineInOrigin) {
            var lsi = LineStartIndexesOfOrigin;
            if (lineInOrigin < 0 || lsi.Length <= lineInOrigin) {
                return IndexRange.Invalid;
            }
            // The last line has no following start, so Length + 1 is used as if a line break
            // followed the text.
            var ir = IndexRange.FromStartNext(lsi[lineInOrigin], lineInOrigin + 1 == lsi.Length ? _origin.Length + 1 : lsi[lineInOrigin + 1], true);
            // Trailing '\r' characters are dropped from the end so CRLF lines end like LF lines.
            ir = ir.ChangeEnd(TrimLineEnd(_origin, ir));
            return ir;
        }
        private static int TrimLineEnd(string text, IndexRange range) {
            var end = range.End - 1;
            for (; range.Start <= end && text[end] == '\r'; end--) { }
            return end;
        }
        public virtual string Text { get { return _origin; } }
        public int GetNumber() {
            // Reads the first run of digits in Text, so a view parses its inner selection.
            // int.MinValue means no digits were found and is also the converter's fallback.
            var match = this.Text.MatchOf("[0-9]+");
            var d = match.Success ? OperationInfoConverter.To<int>(match.Value, int.MinValue) : int.MinValue;
            return d;
        }
        #region ctor
        private StringSource(string origin) {
            Checker.ArgumentNotNull(origin);
            _origin = origin;
        }
        /// <summary>
        /// Reusing the cached line table spares each view from rebuilding it.
        /// </summary>
        protected StringSource(StringSource origin) {
            Checker.ArgumentNotNull(origin);
            _origin = origin._origin;
            _line_start_indexes = origin._line_start_indexes;
        }
        #endregion ctor
        public static StringSource FromOrigin(string origin) {
            return new StringSource(origin);
        }
        public StringEditSource LimitOrigin(IndexRange range) {
            return new StringEditSource(this, range, rangeIsLimitation: true);
        }
        public StringEditSource SelectInnerInOrigin(IndexRange range) {
            return new StringEditSource(this, range, rangeIsLimitation: false);
        }
        /// <summary>
        /// Only when range.IsValid are lines filtered to those overlapping it and clipped to it.
        /// Each line becomes its own limited view.
        /// </summary>
        public StringEditSource[] SpritOriginToLines(IndexRange range = default(IndexRange)) {
            var lines = Enumerable.Range(0, LineCountInOrigin).Select(LineRangeInOrigin);
            if (range.IsValid) {
                lines = lines
                     .Where(r => range.Overlaps(r))
                     .Select(r => r.In(range, true));
            }
            return lines.Select(LimitOrigin).ToArray();
        }
        public StringChangedRanges ChangeOrigin(string newText, int newEndIndex = -1) {
            Checker.ArgumentNotNull(newText);

            // Identical text yields null rather than an empty change set.
            if (newText == _origin) {
                return null;
            }
            return new StringChangedRanges(this, newText, newEndIndex: newEndIndex);
        }
        public StringChangedRanges ReplaceOrigin(IndexRange range, string replacement) {
            var cr = new StringChangedRanges(this, range, replacement);
            if (cr.Ranges.Count == 0) {
                return null;
            }
            return cr;
        }
        public StringChangedRanges ReplaceOrigin(StringSearchArgs sArgs, StringEditArgs eArgs, IndexRange range = default(IndexRange)) {
            var cr = new StringChangedRanges(this, sArgs, eArgs, range);
            if (cr.Ranges.Count == 0) {
                return null;
            }
            return cr;
        }

        /// <summary>
        /// Only the origin text is compared, so views with different ranges over the same origin
        /// are equal.
        /// </summary>
        public sealed override bool Equals(StringSource other) {
            return _origin == other._origin;
        }

        public sealed override int GetHashCode() {
            return _origin.GetHashCode();
        }
        public override string ToString() {
            return this.Text;
        }
    }
    public class StringEditSource : StringSource {
        private readonly string _limited;
        private readonly string _inner;
        private readonly IndexRange _limited_range;
        private readonly IndexRange _inner_range;

        public int LineInLimitedRange(int indexOfLimited) {
            var origin = LineInOrigin(_limited_range.Start + indexOfLimited);
            var start = LineInOrigin(_limited_range.Start);
            return origin - start;
        }
        public int LineInInnerRange(int indexOfInner) {
            var origin = LineInOrigin(_inner_range.Start + indexOfInner);
            var start = LineInOrigin(_inner_range.Start);
            return origin - start;
        }
        #region ctor
        public override string Text { get { return _inner; } }
        internal StringEditSource(StringSource origin, IndexRange range, bool rangeIsLimitation)
            : base(origin) {
            var editSource = origin as StringEditSource;
            // A non-limiting range on an existing view keeps that view's window and clips the new
            // inner range into it. In every other case, the range is clipped to the whole origin
            // and serves as both window and selection.
            if (rangeIsLimitation == false && editSource != null) {
                _limited = editSource._limited;
                _limited_range = editSource._limited_range;
                _inner_range = range.In(_limited_range, false);
                _inner = Origin.Substring(_inner_range);
            } else {
                _limited_range = range.In((IndexRange)Origin, false);
                _limited = Origin.Substring(_limited_range);
                _inner = _limited;
                _inner_range = _limited_range;
            }
        }
        #endregion ctor
        public StringEditSource SelectInnerInLimited(IndexRange range) {
            // The range is relative to the limited window, so it is shifted to origin coordinates
            // before the new view clips it back into the same window.
            return new StringEditSource(this, ToOriginalRangeFromInLimited(range), rangeIsLimitation: false);
        }
        public StringEditSource[] SpritToLines() {
            return SpritOriginToLines(range: InnerRangeInOrigin);
        }
        /// <summary>
        /// Replacements act on the origin within the inner range, and give null when nothing
        /// changed.
        /// </summary>
        public StringChangedRanges Replace(string replacement) {
            return ReplaceOrigin(InnerRangeInOrigin, replacement);
        }
        public StringChangedRanges Replace(StringSearchArgs sArgs, StringEditArgs eArgs) {
            return ReplaceOrigin(sArgs, eArgs, range: InnerRangeInOrigin);
        }
        public string Limited { get { return _limited; } }
        public string Inner { get { return _inner; } }
        public IndexRange LimitedRange { get { return _limited_range; } }
        public IndexRange InnerRangeInOrigin { get { return _inner_range; } }
        public IndexRange InnerRangeInLimited {
            get {
                // With the window starting at 10 and the inner range at 14, the result starts at
                // 4.
                return _inner_range.Offset(-_limited_range.Start);
            }
        }
        public IndexRange ToOriginalRangeFromInInner(IndexRange innerRange) {
            return innerRange.Offset(_inner_range.Start);
        }
        public IndexRange ToOriginalRangeFromInLimited(IndexRange limitedRange) {
            return limitedRange.Offset(_limited_range.Start);
        }
    }
}
