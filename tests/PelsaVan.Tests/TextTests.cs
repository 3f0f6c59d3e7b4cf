/*
 * Exercises the text library through its public calls: regex helpers, range searches, tagged
 * replacement, splitting and separated values, line tools, the IndexRange type, StringSource
 * change tracking, phrase comparison, flag helpers, number formats and small utilities.
 * TextJobTests walks through each job, and TextRuleTests pins boundary cases and rejected
 * arguments. Culture-sensitive bodies run inside Culture.Invariant, so their results do not depend
 * on the machine's culture. Expected ranges are built with R(start, next), whose end is exclusive,
 * while the IndexRange constructor takes a start and a length.
 */
namespace PelsaVan.Tests.Text
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using PelsaVan.Numerics;
    using PelsaVan.Text;
    using Xunit;
    using Assert = Xunit.Assert;

    /// <summary>Runs a test body under the invariant culture and restores the culture after.</summary>
    internal static class Culture
    {
        /// <summary>
        /// Both cultures are per thread. They are saved before the change and restored in finally,
        /// even when the body throws.
        /// </summary>
        public static void Invariant(Action body)
        {
            var thread = Thread.CurrentThread;
            var (culture, ui) = (thread.CurrentCulture, thread.CurrentUICulture);
            // The chained assignment sets the formatting culture and the UI culture to the same
            // invariant culture.
            thread.CurrentCulture = thread.CurrentUICulture = CultureInfo.InvariantCulture;
            try { body(); }
            finally { thread.CurrentCulture = culture; thread.CurrentUICulture = ui; }
        }
    }

    /// <summary>One test per text job (T1–T11), through the public calls.</summary>
    public class TextJobTests
    {
        /// <summary>
        /// R(6, 11) covers indexes 6 to 10, which is the same range as new IndexRange(6, 5).
        /// </summary>
        static IndexRange R(int start, int next) => IndexRange.FromStartNext(start, next);

        [Fact]
        public void T1_CachedRegexHelpers() => Culture.Invariant(() =>
        {
            // Assert.Same shows the regex is cached, because the same pattern with default options
            // returns the very same instance.
            Assert.Same("a+".Regex(), StringExtensions.Regex("a+", RegexOptions.None));
            Assert.Equal("Smith, John", "John Smith".ReplaceByRegex(@"(\w+) (\w+)", @"\2, \1"));
            // This variant takes .NET $ substitutions, whereas ReplaceByRegex above also accepts
            // the \2 tag form.
            Assert.Equal("Smith John", "John Smith".ReplaceByRegexWithoutTags(@"(\w+) (\w+)", "$2 $1"));
            Assert.Equal("A B", "a b".ReplaceByRegex(@"\w", m => m.Value.ToUpper()));
            // The whole string must match: "123a" contains digits but fails.
            Assert.True("12345".JustMatchTo("[0-9]+"));
            Assert.False("123a".JustMatchTo("[0-9]+"));
            Assert.True("abc".ContainsMatch("b"));
            // The search is limited to start 4, length 4 ("cd34"), so "12" is skipped.
            Assert.Equal("34", "ab12cd34".MatchOf("[0-9]+", RegexOptions.None, new IndexRange(4, 4)).Value);
            Assert.Equal(new[] { "a", "b", "c" }, "a\r\nb\nc".SplitToLines());
            Assert.Equal(new[] { "a", "b", "c" }, "a1b22c".SplitByRegex("[0-9]+"));
            Assert.Equal(new[] { 2, 5 }, "abcabc".AllMatchOf("c").Select(m => m.Index));
        });

        [Fact]
        public void T2_FindRangesInText() => Culture.Invariant(() =>
        {
            Assert.Equal(R(6, 11), "hello world".RangeOf("world"));
            Assert.Equal(R(7, 8), "hello world".LastRangeOf("o"));
            // The inner text between the delimiters is returned. WithSeparator widens it to
            // include the brackets, giving 1 to 5.
            Assert.Equal(R(2, 4), "a(bc)d".RangeOf("(", ")"));
            Assert.Equal(R(1, 5), "a(bc)d".RangeOf("(", ")", default(IndexRange), StringSearchCatcherOptions.WithSeparator));
            Assert.Equal(R(7, 9), "a(bc)d(ef)".LastRangeOf("(", ")"));
            // With several patterns, the earliest hit of any of them wins: "ll" at 2 beats "wor"
            // at 6. The last search picks "l" at 9 over "o" at 7.
            Assert.Equal(R(2, 4), "hello world".RangeOf(new[] { "wor", "ll" }));
            Assert.Equal(R(9, 10), "hello world".LastRangeOf(new[] { "o", "l" }));
            // No hit gives an invalid range, not an exception.
            Assert.False("hello world".RangeOf(new[] { "zz" }).IsValid);
            Assert.Equal(new[] { R(1, 3), R(4, 6) }, "xabyabz".AllRangeOf("ab"));
            Assert.Equal(new[] { R(1, 3), R(4, 6) }, "xabycdz".AllRangeOf(new[] { "ab", "cd" }));
            Assert.Equal(new[] { R(1, 2), R(3, 5) }, "a1b22c".AllRangeOf("[0-9]+", RegexOptions.None));
            // AsWord skips the "cat" inside "concat" at index 7.
            Assert.Equal(new[] { R(0, 3), R(11, 14) }, "cat concat cat".AllRangeOf(StringSearchArgs.FromPattern("cat", StringSearchOptions.AsWord)));
            // RightToLeft yields matches from the end, so index 5 comes before 2.
            Assert.Equal(new[] { 5, 2 }, "abcabc".AllMatchOf("c", RegexOptions.RightToLeft).Select(m => m.Index));
            Assert.Equal(2, "hello".IfExists("ll", r => r.Start, -1));
            Assert.Equal("12", "ab12".IfExists("[0-9]+", RegexOptions.None, m => m.Value, "none"));
            // Selection start 2, length 3 ends at 5, and the range runs from there to the text end
            // at 11.
            Assert.Equal(R(5, 11), StringSearchPlaces.AfterSelection.Range("hello world", new IndexRange(2, 3)));
            // Index 4 lies in the line "cd", so the selected lines are 3 to 5.
            Assert.Equal(R(3, 5), StringSearchPlaces.SelectedLines.Range("ab\ncd\nef", new IndexRange(4, 1)));
            // LastFound gives the last "ab", the one at 6.
            Assert.Equal(R(6, 8), StringSearchPlaces.LastFound.Range("ab cd ab", default(IndexRange), StringSearchArgs.FromPattern("ab")));
        });

        [Fact]
        public void T3_ReplaceWithTagTemplates() => Culture.Invariant(() =>
        {
            // \1 and \2 are group tags, so each pair is written back swapped.
            Assert.Equal("1:x, 22:y", "x=1, y=22".Replace(StringSearchArgs.FromPattern(@"(\w)=(\d+)"), StringEditArgs.FromPattern(@"\2:\1")));
            Assert.Equal("dog concat dog", "cat concat cat".Replace(StringSearchArgs.FromPattern("cat", StringSearchOptions.AsWord), StringEditArgs.FromPattern("dog")));
            Assert.Equal("ABC DEF", "abc def".Replace(StringSearchArgs.FromPattern(@"(\w+)"), StringEditArgs.FromPattern(@"\1\U")));
            Assert.Equal("ab cd", "AB CD".Replace(StringSearchArgs.FromPattern(@"\w+"), StringEditArgs.FromPattern(@"\0\l")));
            Assert.Equal("ABC DEF", "abc def".ReplaceByRegex(@"(\w+)", @"\1\u"));
            // The counter starts at 1 and the series yields 01, 02, 03 for the three matches.
            IIOValue<int> counter = TypeInference.Cash(1);
            var numbered = StringEditArgs.FromPattern(@"\@@-\0", StringEditOptions.UseAllTags, null, StringEditArgs.NumberTagSeries(counter));
            Assert.Equal("01-a 02-b 03-c", "a b c".Replace(StringSearchArgs.FromPattern(@"\w"), numbered));
            // The \#7 tag hands 7 and the match's line number (0, then 1) to the callback.
            var lined = StringEditArgs.FromPattern(@"\#7:\0", StringEditOptions.UseAllTags, StringEditArgs.TextTag((index, line) => index + "@" + line));
            Assert.Equal("7@0:a\n7@1:b", "a\nb".Replace(StringSearchArgs.FromPattern(@"\w"), lined));
            // EachLine lets ^ match at every line start, and the \r\n is kept.
            Assert.Equal("Xb\r\nXb", "ab\r\nab".Replace(StringSearchArgs.FromPattern("^a", StringSearchOptions.UseRegex | StringSearchOptions.EachLine), StringEditArgs.FromPattern("X")));
            // Without UseRegex the space is matched literally, and \t in the template becomes a
            // tab.
            Assert.Equal("a\tb", "a b".Replace(StringSearchArgs.FromPattern(" ", StringSearchOptions.None), StringEditArgs.FromPattern(@"\t")));
        });

        [Fact]
        public void T4_SplitAndSeparatedValues() => Culture.Invariant(() =>
        {
            // None keeps the empty entry between the two commas.
            Assert.Equal(new[] { "a", "b", "", "c" }, "a,b,,c".Split(",", StringSplitAdditionalOptions.None));
            Assert.Equal(new[] { "a", "b", "c" }, "a,b,,c".Split(",", StringSplitAdditionalOptions.RemoveEmptyEntries));
            // SeparateAfter leaves each separator on the piece before it, SeparateBefore on the
            // piece after it, and WithSeparator makes it an item of its own.
            Assert.Equal(new[] { "a,", "b,", "c" }, "a,b,c".Split(",", StringSplitAdditionalOptions.SeparateAfter));
            Assert.Equal(new[] { "a", ",b", ",c" }, "a,b,c".Split(",", StringSplitAdditionalOptions.SeparateBefore));
            Assert.Equal(new[] { "a", ",", "b" }, "a,b".Split(",", StringSplitAdditionalOptions.WithSeparator));
            Assert.Equal(new[] { "a", "b", "c" }, "a,b;c".Split(new[] { ",", ";" }));
            // The quoted field keeps its comma and loses its quotes.
            Assert.Equal(new[] { "a", "b,c", "d" }, "a,\"b,c\",d".Split(",", "\""));
            Assert.Equal(new[] { new[] { "a", "b", "c" }, new[] { "d", "", "e" } }, new[] { "a,b,c", "d,,e" }.ToSeparatedValues(","));
            // Fixed width 3 splits "abcdefgh" into pieces, and the last piece is shorter.
            Assert.Equal(new[] { "abc", "def", "gh" }, "abcdefgh".Split(new MatrixFormat(3)));
            // Each input line is cut into cells, and matching cells of the lines are joined with
            // \r\n into one row.
            Assert.Equal(new[] { new[] { "abc\r\nghi", "def\r\njkl" } }, new[] { "abcdef", "ghijkl" }.ToSeparatedValues(new MatrixFormat(3, new[] { 2 })));
            Assert.Equal("[23Center]", MatrixFormat.FromSample(new[] { new[] { "ab", "c" }, new[] { "a", "cde" } }).ToString());
            Assert.Equal("[Invalid]", default(MatrixFormat).ToString());

            // CSV and TSV read
            Assert.Equal("[CSV (Simple)]", XsvFormat.Csv.ToString());
            Assert.Equal(new[] { new[] { "a", "b,c" }, new[] { "x", "y" } }, new[] { "a,\"b,c\"", "\"x\",y" }.ToSeparatedValues(XsvFormat.CsvExtended));
            // The unclosed quote on the first line does not spill into the second line, which is
            // read as x, y, z.
            Assert.Equal(new[] { "x", "y", "z" }, new[] { "a,\"b", "x,\"y\",z" }.ToSeparatedValues(XsvFormat.CsvExtended).ToArray()[1]);
            // CsvMultiLine keeps reading lines while a quote is open and joins them with \r\n. An
            // empty line inside the quote stays as an empty line.
            Assert.Equal(new[] { new[] { "a", "b\r\nc", "d" }, new[] { "e", "f" } }, new[] { "a,\"b", "c\",d", "e,f" }.ToSeparatedValues(XsvFormat.CsvMultiLine));
            // The trailing comma after "e" yields an empty last cell.
            Assert.Equal(new[] { new[] { "a", "b\r\n\r\nc", "d" }, new[] { "e", "" } }, new[] { "a,\"b", "", "c\",d", "e," }.ToSeparatedValues(XsvFormat.CsvMultiLine));
            Assert.Equal(new[] { new[] { "a", "b", "c" } }, new[] { "a\tb\tc" }.ToSeparatedValues(XsvFormat.Tsv));
            Assert.Equal(new[] { new[] { "a", "b c", "d" } }, new[] { "a 'b c' d" }.ToSeparatedValues(XsvFormat.SsvExtended));

            // CSV and TSV written, then read back
            var row = new[] { "a", "b,c" };
            var csv = row.Select(v => v.ToCatched(XsvFormat.CsvExtended.Catcher)).ToSingleString(XsvFormat.CsvExtended.Separator);
            Assert.Equal("\"a\",\"b,c\"", csv);
            Assert.Equal(new[] { row }, new[] { csv }.ToSeparatedValues(XsvFormat.CsvExtended));
            // Plain joining works for TSV here only because no value contains a tab.
            var tsv = row.ToSingleString(XsvFormat.Tsv.Separator);
            Assert.Equal(new[] { row }, new[] { tsv }.ToSeparatedValues(XsvFormat.Tsv));
        });

        [Fact]
        public void T5_LineAndWidthUtilities()
        {
            Assert.Equal(3, "a\nb\nc".CountLine());
            Assert.Equal(2, "a\nb\nc".LineIndex(4));
            Assert.Equal(R(2, 4), "a\nbb\nc".RangeOfLine(1));
            // The line range stops before \r\n.
            Assert.Equal(R(0, 2), "ab\r\ncd".RangeOfLine(0));
            // Each wide character counts 2, so 2 + 2 × 2 = 6.
            Assert.Equal(6, "ab日本".GetWidth());
            Assert.Equal("ab", new[] { "abcd", "abxy", "ab" }.CommonHead());
            Assert.Equal("end", new[] { "xxend", "yend", "end" }.CommonTail());
            Assert.Equal("hello there", "hello world".Replace(R(6, 11), "there"));
            // Both ranges are given in the original text's indexes.
            Assert.Equal("HI ALL", "hello world".Replace(new[] { new KeyValuePair<IndexRange, string>(R(0, 5), "HI"), new KeyValuePair<IndexRange, string>(R(6, 11), "ALL") }));
            // Each character in "-_" is replaced by a space.
            Assert.Equal("a b c", "a-b_c".Replace("-_", ' '));
            Assert.Equal("xxx", 'x'.Repeat(3));
            Assert.Equal("ell", "hello".Substring(new IndexRange(1, 3)));
            // The null element is skipped rather than joined as empty.
            Assert.Equal("a,b", new[] { "a", null, "b" }.ToSingleString(","));
            Assert.Equal("a\r\nb", new[] { "a", "b" }.ToSingleStringLines());
        }

        [Fact]
        public void T6_IndexRangeValueType()
        {
            var text = "ab\r\ncdef\r\ngh";
            Assert.True(default(IndexRange) == IndexRange.Invalid);
            // The ranges 0..3 and 5..8 do not touch, so the gap between them, 3..5, is returned.
            Assert.Equal(R(3, 5), new IndexRange(0, 3).OverlapOrInterval(new IndexRange(5, 3)));
            // Index 5 is inside "cdef" (4..8), and the whole line is taken without its line
            // breaks.
            Assert.Equal(R(4, 8), new IndexRange(5, 1).ExpandToLines(text));
            // Only "cdef" lies wholly inside 1..10. "ab" starts before index 1, and "gh" begins at
            // index 10.
            Assert.Equal(R(4, 8), new IndexRange(1, 9).ShrinkToLines(text));
            // The empty line after the final \n counts, giving 4.
            Assert.Equal(4, IndexRange.FromLength(11).CountLine("ab\ncd\nef\n"));
            Assert.Equal(IndexRangeRelation.IncludedIn, new IndexRange(2, 1).RelationTo(new IndexRange(0, 5)));
            Assert.Equal(IndexRangeRelation.Includes, new IndexRange(0, 5).RelationTo(new IndexRange(2, 1)));
            // A length of -2 from 3 runs backward. Forward turns it into 1..3.
            Assert.Equal(R(1, 3), new IndexRange(3, -2).Forward);
            Assert.False(new IndexRange(3, -2).IsForward);
            // The range is clamped to the 5 characters of "hello".
            Assert.Equal(R(3, 5), new IndexRange(3, 10).In("hello"));
            // 1..3 and 5..6 are covered by one range from 1 to 6.
            Assert.Equal(R(1, 6), new IndexRange(1, 2).EntireRange(new IndexRange(5, 1)));
            // The argument is the last index, included, so 3 gives a next index of 4.
            Assert.Equal(R(2, 4), new IndexRange(2, 5).ChangeEnd(3));
            // The result runs from this range's end at 5 to the argument's end at 8.
            Assert.Equal(R(5, 8), new IndexRange(3, 2).After(new IndexRange(2, 6)));
            Assert.True(new IndexRange(1, 2).Overlaps(new IndexRange(2, 2)));
            Assert.True(new IndexRange(1, 2) < new IndexRange(2, 1));
            Assert.Equal(R(2, 4), (IndexRange)Regex.Match("ab12", "[0-9]+"));
            // The text shows the last index, 10, and the next index, 11.
            Assert.Equal("[6~10](11~)", R(6, 11).ToString());
        }

        [Fact]
        public void T7_TextSourceAndChangeTracking() => Culture.Invariant(() =>
        {
            var source = StringSource.FromOrigin("ab\r\ncd\nef");
            Assert.Equal(3, source.LineCountInOrigin);
            // Index 5 is "d". The mixed \r\n and \n endings still count as two breaks.
            Assert.Equal(1, source.LineInOrigin(5));
            Assert.Equal(new[] { R(0, 2), R(4, 6), R(7, 9) }, Enumerable.Range(0, 3).Select(source.LineRangeInOrigin));

            var replaced = StringSource.FromOrigin("hello world").ReplaceOrigin(new IndexRange(0, 5), "HI");
            Assert.Equal("HI world", replaced.Text);
            Assert.Equal("[hello] > [HI]", replaced.Ranges.Single().ToString());
            // InResult gives the position of "HI" in the new text.
            Assert.Equal(R(0, 2), replaced.Ranges.Single().InResult);

            var diff = StringSource.FromOrigin("hello world").ChangeOrigin("hello big world").Ranges.Single();
            // An insertion is an empty range in the origin at 6 and "big " in the result.
            Assert.Equal((IndexRange.FromStartEmpty(6), R(6, 10), "[] > [big ]"), (diff.InOrigin, diff.InResult, diff.ToString()));

            // The second Replace uses result indexes: index 5 of "aXXcdef" is "e".
            var twice = StringSource.FromOrigin("abcdef").ReplaceOrigin(new IndexRange(1, 1), "XX").Replace(new IndexRange(5, 1), "Y");
            Assert.Equal("aXXcdYf", twice.Text);
            Assert.Equal(new[] { "[b] > [XX]", "[e] > [Y]" }, twice.Ranges.Select(r => r.ToString()));
            var undone = StringSource.FromOrigin("abc").ReplaceOrigin(new IndexRange(1, 1), "X").Replace(new IndexRange(1, 1), "b");
            // Writing "b" back over "X" leaves no recorded change, so only the new edit is listed.
            Assert.Equal(new[] { "[a] > [Q]" }, undone.Replace(new IndexRange(0, 1), "Q").Ranges.Select(r => r.ToString()));

            var edited = StringSource.FromOrigin("a1 b2 c3").ReplaceOrigin(StringSearchArgs.FromPattern("[0-9]"), StringEditArgs.FromPattern(@"<\0>"));
            Assert.Equal("a<1> b<2> c<3>", edited.Text);
            // The "2" became "<2>", which sits at 6..9 in the result.
            Assert.Equal(new[] { R(6, 9) }, edited.Ranges.Where(r => r.TextInOrigin == "2").Select(r => r.InResult));
            // Correct rewrites a change when the callback returns text and keeps it when the
            // callback returns null.
            Assert.Equal("a<1> b# c<3>", edited.Correct(r => r.TextInOrigin == "2" ? "#" : null).Text);

            // The limit 3..8 covers "cd\nef".
            var limited = StringSource.FromOrigin("ab\ncd\nef").LimitOrigin(new IndexRange(3, 5));
            Assert.Equal(new[] { "cd", "ef" }, limited.SpritToLines().Select(line => line.Limited));
            var inner = limited.SelectInnerInLimited(new IndexRange(1, 3));
            Assert.Equal(("d\ne", R(4, 7), 1), (inner.Inner, inner.InnerRangeInOrigin, inner.LineInLimitedRange(3)));
            // Replacing the inner part writes into the full origin text.
            Assert.Equal("ab\ncQf", inner.Replace("Q").Text);
            Assert.Equal(42, StringSource.FromOrigin("item42x").GetNumber());
        });

        [Fact]
        public void T8_PhraseAndWordComparison() => Culture.Invariant(() =>
        {
            // The result reports what had to be ignored for the words to match.
            Assert.Equal("- Ignore[ Case ]", StringPhraseComparers.WordCompare("ABC", "abc").ToString());
            Assert.Equal("- Ignore[ TailLetters ]", StringPhraseComparers.WordCompare("abcdef", "abc", StringCompareOptions.AllMode).ToString());
            Assert.True(StringPhraseComparers.WordCompare("abc", "xyz", StringCompareOptions.AllMode).IsAbsolutelyDifferent);
            Assert.True(StringCompareOptions.CompoundDefaultLabelSearch.StringEquals("Hello World", "hello world"));
            Assert.False(StringCompareOptions.CompoundDefaultLabelSearch.StringEquals("Apple", "Banana"));
            // A null argument gives false rather than an exception.
            Assert.False(StringCompareOptions.CompoundDefaultLabelSearch.StringEquals("Apple", null));
            var best = new[] { "Open File", "Save File", "Close" }.BestMatch("save file", s => s);
            // BestMatch pairs the closest item with the comparison that matched it.
            Assert.Equal(("Save File", "- Ignore[ Case ]"), (best.Value, best.Key.ToString()));
            Assert.Equal("HelloWorldFooBar", "hello world-foo_bar".ToPascalPhrase());
            Assert.Equal("hello_world_foo", "HelloWorld Foo".ToBarSeparatedPhrase());
            Assert.Equal("hello World Foo", "helloWorldFoo".ToSeparatedWords());

            // As a StringComparer it can key dictionaries. Case and separators such as "_" are
            // ignored.
            StringComparer comparer = new StringPhraseComparer();
            Assert.True(comparer.Equals("Hello World", "hello_world"));
            Assert.Equal(0, comparer.Compare("Hello World", "hello world"));
            var labels = new Dictionary<string, int>(comparer) { ["Save File"] = 1 };
            Assert.True(labels.ContainsKey("save file"));
        });

        [Fact]
        public void T9_OptionFlagHelpers()
        {
            // The format character 'x' maps to hex with lowercase digits.
            Assert.Equal(ExtendedNumberStyles.HexNumber | ExtendedNumberStyles.UseLowerChar, 'x'.ToFormatStyle());
            Assert.Equal(TextAlignment.Right, ExtendedNumberStyles.Integer.Alignment(TextAlignment.Right).Alignment());
            Assert.Equal(NumberStyles.Number, ExtendedNumberStyles.Number.Original());
            // The search flags map to RegexOptions, and UseRegex itself has no counterpart.
            Assert.Equal(RegexOptions.IgnoreCase | RegexOptions.RightToLeft, (StringSearchOptions.UseRegex | StringSearchOptions.IgnoreCase | StringSearchOptions.RightToLeft).RegexOption());
            Assert.Equal(TextAlignment.Left, (TextAlignment.Center | TextAlignment.ProhibitCutHead).HorizontalOverWidth());
            Assert.Equal(TextAlignment.HorizontalDock, (TextAlignment.Right | TextAlignment.ProhibitCutHead).HorizontalOverWidth());
            Assert.Equal(StringSearchOptions.UseRegex | StringSearchOptions.EachLine, StringSearchOptions.None.UseRegex(true).EachLine(true));
            // Only the separator-placement part of the flags is kept.
            Assert.Equal(StringSplitAdditionalOptions.SeparateAfter, (StringSplitAdditionalOptions.RemoveEmptyEntries | StringSplitAdditionalOptions.SeparateAfter).SeparatorOption());
            Assert.Equal(StringCompareOptions.AllPhraseCompareMode, StringCompareOptions.AllMode.PhraseCompareMode());
            // Turning UseTagNumber off clears that flag out of UseAllTags.
            Assert.False(StringEditOptions.UseAllTags.UseTagNumber(false).UseTagNumber());
            Assert.Equal(StringSearchPlaces.Lines, StringSearchPlaces.SelectedLines.LinerOption());
        }

        [Fact]
        public void T10_NumberFormatDescriptors() => Culture.Invariant(() =>
        {
            Assert.Equal("D", NumberFormats.DefaultInt.FormatText());
            Assert.Equal("X8", NumberFormats.DefaultLong.FormatText());
            Assert.Equal("F2", NumberFormats.DefaultFloat.FormatText(false));
            Assert.Equal("E2", NumberFormats.DefaultDouble.FormatText(false));
            Assert.Equal("42", OperationInfo<int>.Info.ToString(42, NumberFormats.DefaultInt));
            Assert.Equal("-", OperationInfo<int>.Info.ToString(int.MinValue, NumberFormats.DefaultInt));
            Assert.Equal("000000FF", OperationInfo<long>.Info.ToString(255L, NumberFormats.DefaultLong));

            // The German culture formats with a decimal comma, giving "1234,50".
            var german = NumberFormats.FromText("F2", CultureInfo.GetCultureInfo("de-DE"));
            Assert.Equal("F2", german.FormatText(false));
            Assert.Equal("1234,50", OperationInfo<double>.Info.ToString(1234.5, german));
            var thousands = NumberFormats.FromText("N3", CultureInfo.InvariantCulture);
            // N3 adds thousands separators and three decimals.
            Assert.Equal("1,234.500", OperationInfo<double>.Info.ToString(1234.5, thousands));

            Assert.Equal(new[] { "12", "3.5" }, NumberFormats.GetNumberTexts("a 12 b 3.5 c", ExtendedNumberStyles.Float));
            // The Exponent style keeps the exponent part of "1.5e+3".
            Assert.Equal(new[] { "1.5e+3", "2" }, NumberFormats.GetNumberTexts("1.5e+3 and 2", ExtendedNumberStyles.Exponent));

            var editable = NumberFormats.Integer();
            editable.EditableFormat.NaNSymbol = "?";
            // The copy is a read-only snapshot, so the later "!" edit does not reach it.
            var fixedCopy = editable.ToReadOnlyCopy();
            editable.EditableFormat.NaNSymbol = "!";
            Assert.Equal(("?", true, "1", "0"), (fixedCopy.Format.NaNSymbol, fixedCopy.Format.IsReadOnly, fixedCopy.ArgumentT, fixedCopy.ArgumentF));
            var info = CultureInfo.InvariantCulture.NumberFormat.ToEditableCopy();
            // SetDigits sets both the number and the percent decimal digits. The copy from
            // ToEditableCopy is writable, but its own read-only copy is not.
            info.SetDigits(4);
            Assert.Equal((4, 4, false, true), (info.NumberDecimalDigits, info.PercentDecimalDigits, info.IsReadOnly, info.ToReadOnlyCopy().IsReadOnly));
        });

        [Fact]
        public void T11_SmallTextTools()
        {
            // The labels are zero-based: 0 is A, 26 is AA, 702 is AAA. A negative index is written
            // with a leading '-'.
            Assert.Equal(new[] { "A", "Z", "AA", "AB", "AZ", "BA", "ZZ", "AAA", "-A" }, new[] { 0, 25, 26, 27, 51, 52, 701, 702, -1 }.Select(i => i.ToExcelColumnLabel()));
            Assert.Equal("1,234,567", "1234567".InsertEachInterval(",", 3));
            // Grouping counts from the right, so a length that is a multiple of 3 gets no leading
            // comma.
            Assert.Equal("123,456", "123456".InsertEachInterval(",", 3));
            Assert.Equal("[abc]", "abc".ToCatched());
            Assert.Equal("[1 2 3]", true.ToStringValid(1, 2, 3));
            Assert.Equal("[Invalid]", false.ToStringValid(1, 2));
            Assert.Equal("abcd/ef", Chars.ToFileSystemValidChars("a*b?c:d/e|f"));
            // With the three flags false and "_" as the replacement, both slashes become
            // underscores.
            Assert.Equal("a_b_c", Chars.ToFileSystemValidChars("a/b\\c", false, false, false, "_"));
            Assert.Equal(new[] { "-1.5e3", "2" }, Regex.Matches("x -1.5e3 y 2", Chars.RegexReal).Cast<Match>().Select(m => m.Value));

            // Take hands out a builder, and ReturnString gives its text. Append with true adds a
            // line break.
            var builder = StaticStringBuilder.Take();
            builder.Append("x", true).Append("y");
            Assert.Equal("x" + Environment.NewLine + "y", builder.ReturnString());
            var writer = "ab".ToBuilder().ToWriter();
            writer.Write("cd");
            Assert.Equal("abcd", writer.ReturnString());

            Assert.Equal("[1, 2]:x", new Indexed2<string>(1, 2, "x").ToString());
            // A bare int converted to Indexed2 yields an invalid value.
            Assert.False(((Indexed2<int>)5).IsValid);
        }
    }

    /// <summary>The rules, branches and error paths the text jobs rest on.</summary>
    public class TextRuleTests
    {
        static IndexRange R(int start, int next) => IndexRange.FromStartNext(start, next);

        [Fact]
        public void IndexRange_ChangeStartAndRemove_KeepExactBounds()
        {
            // Start 2, length 5 covers indexes 2 to 6, with next index 7.
            var range = new IndexRange(2, 5);
            // ChangeStart moves the start and keeps the end at 7.
            Assert.Equal(R(3, 7), range.ChangeStart(3));
            // Removing index 4 from the middle leaves the part before it, 2..4.
            Assert.Equal(R(2, 4), range.Remove(new IndexRange(4, 1)));
            // The argument overlaps the tail from 5, so the range is cut to 2..5. Overlapping the
            // head at 506 and 507 moves the start instead.
            Assert.Equal(R(2, 5), range.Remove(new IndexRange(5, 5)));
            Assert.Equal(R(4, 7), range.Remove(new IndexRange(0, 4)));
            Assert.Equal(R(3, 7), range.Remove(new IndexRange(2, 1)));
            // A removal that covers the whole range leaves an invalid range.
            Assert.False(range.Remove(new IndexRange(0, 10)).IsValid);
            // Removing an invalid range changes nothing.
            Assert.Equal(range, range.Remove(IndexRange.Invalid));
        }

        [Fact]
        public void RangeOfLine_EmptyLinesAndTextEnd()
        {
            // An empty line gives an empty range at its start: index 2 after "\n", index 3 after
            // "\r\n".
            Assert.Equal(IndexRange.FromStartEmpty(2), "a\n\nb".RangeOfLine(1));
            Assert.Equal(IndexRange.FromStartEmpty(3), "a\r\n\r\nb".RangeOfLine(1));
            Assert.Equal(IndexRange.FromStartEmpty(2), "a\n".RangeOfLine(1));
            Assert.Equal(IndexRange.FromStartEmpty(0), "".RangeOfLine(0));
            // Asking for a line past the last one gives an invalid range, not an exception.
            Assert.False("a\nb".RangeOfLine(2).IsValid);
        }

        [Fact]
        public void PhraseCompare_WordOrderBranchAndCompareSign() => Culture.Invariant(() =>
        {
            var swapped = StringPhraseComparers.Compare("World Hello", "Hello World", StringCompareOptions.AllMode);
            // AllMode records that word order was ignored. The default label search does not
            // ignore it.
            Assert.True(swapped.Options.IgnoreWordsOrder());
            Assert.True(StringCompareOptions.AllMode.StringEquals("World Hello", "Hello World"));
            Assert.False(StringCompareOptions.CompoundDefaultLabelSearch.StringEquals("World Hello", "Hello World"));

            Assert.Equal(0, StringCompareOptions.AllMode.StringCompare("abc", "abc"));
            Assert.Equal(0, StringCompareOptions.AllMode.StringCompare("abc", "ABC"));
            Assert.NotEqual(0, StringCompareOptions.AllMode.StringCompare("abc", "xyz"));
            // None keeps case, so "abc" and "ABC" differ.
            Assert.NotEqual(0, StringCompareOptions.None.StringCompare("abc", "ABC"));
        });

        [Fact]
        public void PhraseComparer_HashAgreesWithEquals() => Culture.Invariant(() =>
        {
            StringComparer letters = new StringPhraseComparer(StringCompareOptions.AllLetterIgnoreMode);
            Assert.True(letters.Equals("Hello World", "hello_world"));
            // The hash must agree with Equals, or HashSet and Dictionary would miss equal keys.
            Assert.Equal(letters.GetHashCode("Hello World"), letters.GetHashCode("hello_world"));
            Assert.NotEqual(letters.GetHashCode("Apple"), letters.GetHashCode("Banana"));
            // "Apple" and "apple!" collapse into one entry, leaving 2.
            Assert.Equal(2, new HashSet<string>(new[] { "Apple", "apple!", "Banana" }, letters).Count);
        });

        [Fact]
        public void ChangedRangeAndIndexed2_EqualityUsesEveryPart()
        {
            var ranges = StringSource.FromOrigin("a1 b2").ReplaceOrigin(StringSearchArgs.FromPattern("[0-9]"), StringEditArgs.FromPattern(@"<\0>")).Ranges;
            // Changes at different places hash differently.
            Assert.NotEqual(ranges[0].GetHashCode(), ranges[1].GetHashCode());

            Assert.True(new Indexed2<string>(1, 1, null).Equals(new Indexed2<string>(1, 1, null)));
            // The value takes part in equality, and null values compare equal.
            Assert.False(new Indexed2<string>(1, 1, null) == new Indexed2<string>(1, 1, "x"));
        }

        [Fact]
        public void InvalidArguments_AreRejectedOrLeftAlone()
        {
            Assert.ThrowsAny<ArgumentException>(() => "abc".RangeOf(new string[0]));
            Assert.ThrowsAny<ArgumentException>(() => "abc".Split("", StringSplitAdditionalOptions.None));
            // Start 2 with length 5 runs past the 3 characters of "abc".
            Assert.ThrowsAny<ArgumentException>(() => "abc".Replace(new IndexRange(2, 5), "x"));
            Assert.ThrowsAny<ArgumentException>(() => "abc".InsertEachInterval(",", 0));
            Assert.ThrowsAny<ArgumentNullException>(() => "abc".Replace((StringSearchArgs)null, StringEditArgs.FromPattern("x")));

            // The text comes back unchanged, and no exception is thrown.
            Assert.Equal("a(b", "a(b".Replace(StringSearchArgs.FromPattern("("), StringEditArgs.FromPattern("x")));
            // The default format leaves each line as a single cell.
            Assert.Equal(new[] { new[] { "a,b" } }, new[] { "a,b" }.ToSeparatedValues(default(XsvFormat)));
        }
    }
}
