/*
 * Compares two strings as phrases made of words and builds a StringPhraseCompareResult that
 * carries the StringCompareOptions flags a match needed: case, spacing, separators, symbols,
 * digits, partial words, skipped or reordered words, and parenthesized parts. Compare optionally
 * strips parenthesis blocks and then calls the phrase-level CompareCore. That method splits both
 * strings with boundary predicates from DividePointTest, fills a word-by-word matrix through
 * WordCompare and scores word alignments in ContainsPhrase. The phrase and word levels share one
 * search in the generic CompareCore: first allow every permitted option, then clear one flag at a
 * time while the scored part of the result does not get worse. StringEquals, StringCompare and
 * BestMatch wrap Compare, and the same word splitting also drives ToBarSeparatedPhrase and
 * ToPascalPhrase.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PelsaVan.Numerics;
using PelsaVan.Arithmetic;
using System.ComponentModel;

namespace PelsaVan.Text
{
    /// <summary>
    /// All members are static and no fields exist, so calls share no state and can run in any
    /// order.
    /// </summary>
    public static class StringPhraseComparers
    {
        #region

        /// <summary>
        /// Hides the inherited static object.Equals from editor member lists; it only forwards to
        /// object.Equals.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        /// <summary>
        /// Hidden like Equals; it only forwards to object.ReferenceEquals.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }

        #endregion

        #region DivideOptions

        /// <summary>
        /// Every divide flag, in the fixed order that DivideToWordsOptions keeps when it offers
        /// flags to clear during the search.
        /// </summary>
        public static IEnumerable<StringCompareOptions> DivideOptions
        {
            get
            {
                yield return StringCompareOptions.DivideBeforeSpace;
                yield return StringCompareOptions.DivideAfterSpace;
                yield return StringCompareOptions.DivideBeforeSeparator;
                yield return StringCompareOptions.DivideAfterSeparator;
                yield return StringCompareOptions.DivideBeforeSymbol;
                yield return StringCompareOptions.DivideAfterSymbol;
                yield return StringCompareOptions.DivideBeforeNumber;
                yield return StringCompareOptions.DivideAfterNumber;
                yield return StringCompareOptions.DivideBeforePascalWord;
                yield return StringCompareOptions.DivideBeforeBigLetter;
            }
        }

        #endregion

        #region LetterIgnoreOptions

        /// <summary>
        /// The letter-ignore flags, in the order IgnoreLettersOptions offers them for clearing
        /// during word comparison.
        /// </summary>
        public static IEnumerable<StringCompareOptions> LetterIgnoreOptions
        {
            get
            {
                yield return StringCompareOptions.IgnoreCase;
                yield return StringCompareOptions.IgnoreSpace;
                yield return StringCompareOptions.IgnoreSeparator;
                yield return StringCompareOptions.IgnoreSymbol;
                yield return StringCompareOptions.IgnoreNumber;
            }
        }

        #endregion

        #region PhraseCompareOptions

        /// <summary>
        /// Phrase-level relaxations; ContainsPhraseResult and Compare test each one through its own
        /// extension accessor.
        /// </summary>
        public static IEnumerable<StringCompareOptions> PhraseCompareOptions
        {
            get
            {
                yield return StringCompareOptions.IgnoreParenthesisBlock;
                yield return StringCompareOptions.IgnoreTailPhrase;
                yield return StringCompareOptions.IgnoreHeadPhrase;
                yield return StringCompareOptions.IgnoreIntervalWords;
                yield return StringCompareOptions.IgnoreWordsOrder;
            }
        }

        #endregion

        #region WordCompareOptions

        public static IEnumerable<StringCompareOptions> WordCompareOptions
        {
            get
            {
                yield return StringCompareOptions.IgnoreTailLetters;
                yield return StringCompareOptions.IgnoreHeadLetters;
            }
        }

        #endregion

        #region StringEquals

        /// <summary>
        /// Both null counts as equal and exactly one null as unequal, so Compare only ever sees two
        /// non-null strings here; any result not flagged absolutely different counts as equal.
        /// </summary>
        public static bool StringEquals(this StringCompareOptions option, string x, string y)
        {
            if (x == null) return (y == null);
            if (y == null) return false;
            bool r = !Compare(x, y, option).IsAbsolutelyDifferent;
            return r;
        }

        #region StringCompare

        /// <summary>
        /// Nulls get fixed values: both null give 0, a null x gives int.MinValue / 2 (-1073741824)
        /// and a null y its negation (1073741824); halving keeps that negation from overflowing.
        /// Non-null pairs use ToInt on the Compare result with the complement of the options.
        /// </summary>
        public static int StringCompare(this StringCompareOptions option, string x, string y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                else return int.MinValue / 2;
            }

            if (y == null) return -(int.MinValue / 2);

            var r = Compare(x, y, option).ToInt(~option);
            return r;
        }

        #endregion

        #region BestMatch

        /// <summary>
        /// Returns the best Compare result paired with its item. An exact ordinal string match wins
        /// at once as CompletelyEquals. Otherwise the smallest Options value wins, a tie keeps the
        /// earlier item, and Different with default(T) is returned when nothing beats Different.
        /// </summary>
        public static KeyValuePair<StringPhraseCompareResult, T> BestMatch<T>(this IEnumerable<T> items, string compareString, Func<T, string> stringSelector, StringCompareOptions optionMask = StringCompareOptions.AllMode)
        {
            Checker.NotNull(items);
            Checker.ArgumentNotNull(compareString);
            Checker.ArgumentNotNull(stringSelector);

            // Materialized so both passes reuse the same pairs and the selector runs once per
            // item.
            var itemsArray = items.ZipKey(stringSelector).ToArray();

            foreach (var item in itemsArray)
            {
                if (item.Key == compareString)
                {
                    var r = ((StringPhraseCompareResult)StringCompareOptions.CompletelyEquals).Cash().WithValue(item.Value);
                    return r;
                }
            }

            var rValue = default(T);
            var rResult = (StringPhraseCompareResult)StringCompareOptions.Different;
            var mask = optionMask;
            foreach (var item in itemsArray)
            {
                var result = Compare(item.Key, compareString, mask);
                if (rResult.Options > result.Options)
                {
                    rResult = result;
                    rValue = item.Value;
                    // -2 << k clears bits 0..k, so the complement keeps only bits 0..k, where k is
                    // Log2 of the new best result; with k = 3 the mask becomes 15. Later items are
                    // then compared without any option above bit k.
                    mask = optionMask & (StringCompareOptions)~(-2 << BitLogic.Log2((int)result.Options));
                }
            }

            var rr = rResult.Cash().WithValue(rValue);
            return rr;
        }

        #endregion

        #endregion

        #region CompareCore

        /// <summary>
        /// Greedy search shared by the phrase and word levels. subComparison receives the options
        /// to try plus the full mask; compareMask extracts the scored part of a result, lower being
        /// better; nextOptions lists the flags of a result that may be cleared in the next round.
        /// </summary>
        static StringPhraseCompareResult CompareCore(string text, string search, StringCompareOptions optionMask, Func<StringCompareOptions, IEnumerable<StringCompareOptions>> nextOptions, Func<string, string, StringCompareOptions, StringCompareOptions, StringPhraseCompareResult> subComparison, Func<StringCompareOptions, StringCompareOptions> compareMask)
        {
            #region Invalid

            // Null or empty on either side gives InvalidString before any splitting, and ordinal
            // equality short-cuts to CompletelyEquals.
            if (text == null || text.Length == 0 || search == null || search.Length == 0) return (StringPhraseCompareResult)StringCompareOptions.InvalidString;
            if (text == search) return (StringPhraseCompareResult)StringCompareOptions.CompletelyEquals;

            #endregion

            // The first run allows every option in the mask; if even that is Different, no
            // narrower option set is tried.
            var firstResult = subComparison(text, search, optionMask, optionMask);
            if (firstResult.Options.CompareResultDifferent()) return (StringPhraseCompareResult)StringCompareOptions.Different;

            IEnumerable<StringPhraseCompareResult> results = firstResult.Cash().Repeat(1);
            var rOption = compareMask(firstResult.Options);

            var bestResults = results;
            while (true)
            {
                // Each result of the previous round is re-run once per clearable flag, with that
                // flag removed from its own options; runs that come back Different are dropped.
                var candidates = results.SelectMany((opt) => nextOptions(opt.Options).Select((base_opt) => subComparison(text, search, opt.Options & ~base_opt, optionMask)))
                           .Where((opt) => !opt.Options.CompareResultDifferent());

                // MinBy keeps every candidate with the lowest score, so ties advance together into
                // the next round.
                var next = candidates.MinBy((opt) => (int)compareMask(opt.Options)).ToArray();
                if (!next.Any()) break;
                var option = compareMask(next.First().Options);

                // A round scoring worse than the best so far ends the search; an equal score
                // appends its results to the kept set and a better one replaces it. Example:
                // rounds scoring 6, 4, 4, 5 keep both rounds that score 4 and stop at 5.
                if (option > rOption) break;

                bestResults = option == rOption ? bestResults.ConcatItem(next) : next;
                rOption = option;
                results = next;
            }

            bestResults = bestResults.ToArray();
            // The kept set is never empty because it starts with the first result; its members are
            // merged pairwise with StringPhraseCompareResult.Equaler.
            var rResult = bestResults.Aggregate(StringPhraseCompareResult.Equaler);

            return rResult;
        }

        #endregion

        #region Compare

        /// <summary>
        /// The plain comparison always runs first; the parenthesis-free comparison can only be
        /// merged into it.
        /// </summary>
        public static StringPhraseCompareResult Compare(string x, string y, StringCompareOptions optionMask)
        {
            var r = CompareCore(x, y, optionMask);
            if (optionMask.IgnoreParenthesisBlock())
            {
                var xIgnoreParenthesis = x.ReplaceByRegexWithoutTags(Chars.RegexParenthesisBlock, "");
                var yIgnoreParenthesis = y.ReplaceByRegexWithoutTags(Chars.RegexParenthesisBlock, "");

                // The regex removal changed a length only if one of the strings had a parenthesis
                // block, so the second comparison runs only then; Equaler merges the two outcomes.
                if (xIgnoreParenthesis.Length != x.Length || yIgnoreParenthesis.Length != y.Length)
                {
                    r = StringPhraseCompareResult.Equaler(r, CompareCore(xIgnoreParenthesis, yIgnoreParenthesis, optionMask));
                }
            }

            return r;
        }

        #endregion

        #region CompareCore

        /// <summary>
        /// Because &amp; binds tighter than |, only the divide part of the mask is narrowed to
        /// divisions that can occur in x or y; the letter, word and phrase modes pass as given. The
        /// score leaves divide flags out, so clearing a division that changes nothing keeps an
        /// equal score.
        /// </summary>
        static StringPhraseCompareResult CompareCore(string x, string y, StringCompareOptions optionMask)
        {
            var r = CompareCore(x, y,
                optionMask.LetterIgnoreMode() | optionMask.WordCompareMode() | optionMask.PhraseCompareMode() | optionMask.DivideMode()
                            &
                            (DivideToWordsOptionsBase(x) | DivideToWordsOptionsBase(y)),
                DivideToWordsOptions,
                CompareContains,
                (opt) => opt.PhraseCompareMode() | opt.WordCompareMode() | opt.LetterIgnoreMode()
                );

            return r;
        }

        #endregion

        #region CompareContains

        /// <summary>
        /// Splits both strings with the given divide options, compares every word pair and scores
        /// the best alignment. The divide flags used are ORed into the result so the search knows
        /// which ones it may clear next; FirstIsLong records whether x supplied the longer word
        /// list.
        /// </summary>
        static StringPhraseCompareResult CompareContains(string x, string y, StringCompareOptions divideOptions, StringCompareOptions optionMask)
        {
            bool xIsLonger;
            StringCompareOptions[] shorterIgnore, longerIgnore;
            var ignores = CompareWordsMatrix(x, y, divideOptions, optionMask, out xIsLonger, out shorterIgnore, out longerIgnore);

            var r = ContainsPhrase(ignores, shorterIgnore, longerIgnore, optionMask) | (StringPhraseCompareResult)divideOptions.DivideMode();

            var r2 = r.FirstIsLong(xIsLonger);

            return r2;
        }

        #region DivideToWordsOptions

        /// <summary>
        /// Keeps the divide flags set in options, in DivideOptions order; each one is a flag the
        /// search may try clearing.
        /// </summary>
        static IEnumerable<StringCompareOptions> DivideToWordsOptions(StringCompareOptions options)
        {
            var result = DivideOptions.Where((opt) => ((opt & options) != 0));

            return result;
        }

        /// <summary>
        /// Offers only divisions that can occur in s: digit, symbol, separator and space boundaries
        /// when such characters are present, big-letter splits when a lowercase letter exists, and
        /// Pascal splits only when both cases occur. Example: "abc" gets only
        /// DivideBeforeBigLetter, while "ABC" gets none of these flags.
        /// </summary>
        static StringCompareOptions DivideToWordsOptionsBase(string s)
        {
            var baseOption = StringCompareOptions.CompletelyEquals;
            if (s.Any(char.IsDigit))
            {
                baseOption = baseOption | StringCompareOptions.DivideAfterNumber | StringCompareOptions.DivideBeforeNumber;
            }

            if (s.Any(char.IsSymbol))
            {
                baseOption = baseOption | StringCompareOptions.DivideAfterSymbol | StringCompareOptions.DivideBeforeSymbol;
            }

            if (s.Any(IsSeparator))
            {
                baseOption = baseOption | StringCompareOptions.DivideAfterSeparator | StringCompareOptions.DivideBeforeSeparator;
            }

            if (s.Any(IsSpace))
            {
                baseOption = baseOption | StringCompareOptions.DivideAfterSpace | StringCompareOptions.DivideBeforeSpace;
            }

            if (s.Any(char.IsLower))
            {
                baseOption |= StringCompareOptions.DivideBeforeBigLetter;
                if (s.Any(char.IsUpper))
                {
                    baseOption |= StringCompareOptions.DivideBeforePascalWord;
                }
            }

            return baseOption;
        }

        #endregion

        /// <summary>
        /// Rows are the words of the string with fewer words and columns the words of the other; on
        /// equal counts x stays the longer side. Each cell is WordCompare of the row word against
        /// the column word. The ignore arrays hold, per word, the letter-ignore flags under which
        /// the whole word would vanish, and are used when a word is skipped.
        /// </summary>
        static StringPhraseCompareResult[][] CompareWordsMatrix(string x, string y,
            StringCompareOptions divideOptions, StringCompareOptions optionMask,
            out bool xIsLonger,
            out StringCompareOptions[] shorterIgnore, out StringCompareOptions[] longerIgnore)
        {
            var divisionPoint = DividePointTest(divideOptions);

            var long_words = DivideToWordsCore(x, divisionPoint).ToArray();
            var short_words = DivideToWordsCore(y, divisionPoint).ToArray();

            xIsLonger = true;
            if (short_words.Length > long_words.Length)
            {
                TypeInference.Swap(ref short_words, ref long_words);
                xIsLonger = false;
            }

            #region

            shorterIgnore = short_words.Select(IgnoreAllLettersEquals).ToArray();
            longerIgnore = long_words.Select(IgnoreAllLettersEquals).ToArray();

            var compareMatrix = short_words.Select(
                    (sw, short_index) =>
                        long_words.Select(
                                (lw) => WordCompare(sw, lw, optionMask)
                            )
                            .ToArray()
                )
                .ToArray();

            return compareMatrix;

            #endregion
        }

        /// <summary>
        /// Starts from Different and uses Equaler to merge the results of every index assignment
        /// that Sequence.Combination yields over the longer words for each shorter word.
        /// </summary>
        static StringPhraseCompareResult ContainsPhrase(StringPhraseCompareResult[][] compareMatrix, StringCompareOptions[] shorterIgnore, StringCompareOptions[] longerIgnore, StringCompareOptions optionMask)
        {
            var rResult = (StringPhraseCompareResult)StringCompareOptions.Different;
            // The greedy pick takes for each shorter word the first longer word with the lowest
            // Options value, so it can go backwards; ContainsPhraseResult then sets orderIgnore
            // for it.
            if (optionMask.IgnoreWordsOrder())
            {
                // compareResults の短い要素列にマッチした最小の配列順を求める
                rResult = ContainsPhraseResult(compareMatrix, shorterIgnore, longerIgnore, optionMask,
                    compareMatrix.Select(
                        (list) =>
                        list.Indexed().MinBy((r) => (int)r.Element.Options).First().Index
                        )
                    );
            }

            var results = Sequence.Combination(longerIgnore.Length, compareMatrix.Length, true).Select(
                    (indexes) => ContainsPhraseResult(compareMatrix, shorterIgnore, longerIgnore, optionMask, indexes)
                );

            var r = results.Aggregate(rResult, StringPhraseCompareResult.Equaler);

            return r;
        }

        /// <summary>
        /// indexes gives, per shorter word, the chosen longer-word position, and a negative entry
        /// leaves that word unmatched. Matched cells are ORed into the result. Longer words skipped
        /// before the first match, between matches and after the last become head, interval and
        /// tail ignores, each the OR of those words' whole-word ignore flags.
        /// </summary>
        static StringPhraseCompareResult ContainsPhraseResult(
            StringPhraseCompareResult[][] compareMatrix,
            StringCompareOptions[] shorterIgnore,
            StringCompareOptions[] longerIgnore,
            StringCompareOptions optionMask,
            IEnumerable<int> indexes
            )
        {
            System.Func<StringCompareOptions, StringCompareOptions, StringCompareOptions>
                aggregate_func = (x, y) => x | y;

            // -1 means no shorter word has been matched yet.
            var previous_index = -1;
            var rResultOptions = (StringPhraseCompareResult)StringCompareOptions.CompletelyEquals;

            var headIgnore = StringCompareOptions.CompletelyEquals;
            var tailIgnore = StringCompareOptions.CompletelyEquals;
            var intervalIgnore = StringCompareOptions.CompletelyEquals;
            var orderIgnore = StringCompareOptions.CompletelyEquals;

            foreach (var iElement in indexes.Indexed())
            {
                // 一致しないものは、比較にかけられないのでシフトIgnoreに
                if (iElement.Element < 0)
                {
                    rResultOptions |= (StringPhraseCompareResult)shorterIgnore[iElement.Index];
                    continue;
                }

                rResultOptions |= compareMatrix[iElement.Index][iElement.Element];

                // Example: shorter ["b"], longer ["a","b","c"] and indexes [1] give a head ignore
                // of longerIgnore[0] and a tail ignore of longerIgnore[2], both Different because
                // those words have letters. Indexes [2,0] set orderIgnore to Different, and a
                // first match at position 0 sets nothing.
                if (previous_index < 0 && 0 < iElement.Element)
                {
                    // head無視
                    headIgnore = longerIgnore.Take(iElement.Element).Aggregate(aggregate_func);
                }
                else if (previous_index >= iElement.Element)
                {
                    // 順序間違い
                    orderIgnore = StringCompareOptions.Different;
                }
                else if (previous_index + 1 < iElement.Element)
                {
                    // interval無視
                    intervalIgnore |=
                        longerIgnore.Skip(previous_index + 1).Take(iElement.Element - previous_index - 1).Aggregate(aggregate_func);
                }

                // Tracks the last processed position, not the largest, so the tail below starts
                // after whichever match came last.
                previous_index = iElement.Element;
            }

            // When no shorter word was matched, the assignment is flagged InvalidString and the
            // head, tail and interval steps are skipped.
            if (previous_index < 0) return rResultOptions | (StringPhraseCompareResult)StringCompareOptions.InvalidString;

            if (previous_index + 1 < longerIgnore.Length)
            {
                // tail無視
                tailIgnore = longerIgnore.Skip(previous_index + 1).Aggregate(aggregate_func);
            }

            // For each enabled phrase mode, Equaler merges two readings: the skip marked only by
            // the mode flag, or the skipped words' own ignore flags, which are Different when a
            // skipped word has letters. A mode missing from the mask adds neither.
            if (optionMask.IgnoreHeadPhrase()) rResultOptions = StringPhraseCompareResult.Equaler(rResultOptions | (StringPhraseCompareResult)StringCompareOptions.IgnoreHeadPhrase, rResultOptions | (StringPhraseCompareResult)headIgnore);
            if (optionMask.IgnoreTailPhrase()) rResultOptions = StringPhraseCompareResult.Equaler(rResultOptions | (StringPhraseCompareResult)StringCompareOptions.IgnoreTailPhrase, rResultOptions | (StringPhraseCompareResult)tailIgnore);
            if (optionMask.IgnoreIntervalWords()) rResultOptions = StringPhraseCompareResult.Equaler(rResultOptions | (StringPhraseCompareResult)StringCompareOptions.IgnoreIntervalWords, rResultOptions | (StringPhraseCompareResult)intervalIgnore);
            if (optionMask.IgnoreWordsOrder()) rResultOptions = StringPhraseCompareResult.Equaler(rResultOptions | (StringPhraseCompareResult)StringCompareOptions.IgnoreWordsOrder, rResultOptions | (StringPhraseCompareResult)orderIgnore);

            return rResultOptions;
        }

        /// <summary>
        /// Returns the letter-ignore flags that would erase s entirely, or Different if any
        /// character is not a digit, symbol, separator or space. Examples: "12" gives IgnoreNumber,
        /// " -" gives IgnoreSpace | IgnoreSeparator and "a1" gives Different; an empty s gives
        /// CompletelyEquals.
        /// </summary>
        static StringCompareOptions IgnoreAllLettersEquals(string s)
        {
            var remaining = s.AsEnumerable();
            StringCompareOptions opt = StringCompareOptions.CompletelyEquals;
            if (s.Any(char.IsDigit))
            {
                // The filters chain lazily on remaining and run only once the final Any evaluates
                // them.
                remaining = remaining.Where((c) => !char.IsDigit(c));
                opt |= StringCompareOptions.IgnoreNumber;
            }
            if (s.Any(char.IsSymbol))
            {
                remaining = remaining.Where((c) => !char.IsSymbol(c));
                opt |= StringCompareOptions.IgnoreSymbol;
            }
            if (s.Any(IsSeparator))
            {
                remaining = remaining.Where((c) => !IsSeparator(c));
                opt |= StringCompareOptions.IgnoreSeparator;
            }
            if (s.Any(IsSpace))
            {
                remaining = remaining.Where((c) => !IsSpace(c));
                opt |= StringCompareOptions.IgnoreSpace;
            }

            StringCompareOptions rOpt = remaining.Any() ? StringCompareOptions.Different : opt;
            return rOpt;
        }
        #endregion

        #region Characters

        #region FirstCharToUpper

        /// <summary>
        /// An empty string comes back unchanged; otherwise only the first character is upper-cased,
        /// using the current culture.
        /// </summary>
        public static string FirstCharToUpper(this string s)
        {
            Checker.NotNull(s);

            if (s.Length == string.Empty.Length) return s;

            var rString = s.Substring(0, 1).ToUpper() + s.Substring(1);
            return rString;
        }

        #endregion

        #region FirstCharToLower

        /// <summary>
        /// An empty string comes back unchanged; otherwise only the first character is lower-cased,
        /// using the current culture.
        /// </summary>
        public static string FirstCharToLower(this string s)
        {
            Checker.NotNull(s);

            if (s.Length == string.Empty.Length) return s;

            var rString = s.Substring(0, 1).ToLower() + s.Substring(1);
            return rString;
        }

        #endregion

        #region ToBarSeparatedPhrase

        #region ToSeparatedWords

         public static string ToSeparatedWords(this string s)
        {
            // The pattern matches an ASCII lowercase letter directly followed by an ASCII
            // uppercase letter, and the replacement refers to both groups with a space between
            // them.
            var rStr = s.ReplaceByRegex(@"([a-z])([A-Z])", @"\1 \2");
            return rStr;
        }

        #endregion

        /// <summary>
        /// Splits with every divide rule, strips spaces, separators and symbols from each word,
        /// drops words left empty, then lower-cases them and joins them with "_". Example: "FooBar
        /// baz" splits into "Foo", "Bar", " " and "baz"; the space word is dropped, which leaves
        /// foo, bar and baz.
        /// </summary>
        public static string ToBarSeparatedPhrase(this string s, StringCompareOptions options = StringCompareOptions.DivideBeforeSpace | StringCompareOptions.DivideAfterSpace | StringCompareOptions.DivideBeforeSeparator | StringCompareOptions.DivideAfterSeparator | StringCompareOptions.DivideBeforeSymbol | StringCompareOptions.DivideAfterSymbol | StringCompareOptions.DivideBeforeNumber | StringCompareOptions.DivideAfterNumber | StringCompareOptions.DivideBeforePascalWord | StringCompareOptions.DivideBeforeBigLetter | StringCompareOptions.IgnoreSpace | StringCompareOptions.IgnoreSeparator | StringCompareOptions.IgnoreSymbol)
        {
            var rString = options.DivideToNonIgnoredWords(s).Select((word) => word.ToLower()).ToSingleString("_");

            return rString;
        }

        #endregion

        #region ToPascalPhrase

         /// <summary>
         /// Uses the same splitting and stripping as ToBarSeparatedPhrase, then lower-cases each
         /// word and gives it an upper first letter. Example: "HTTPServer" splits before 'S' by the
         /// Pascal rule but not inside "HTTP", because a big-letter split needs a non-upper
         /// character before it, giving Http and Server.
         /// </summary>
         public static string ToPascalPhrase(this string s, StringCompareOptions options = StringCompareOptions.DivideBeforeSpace | StringCompareOptions.DivideAfterSpace | StringCompareOptions.DivideBeforeSeparator | StringCompareOptions.DivideAfterSeparator | StringCompareOptions.DivideBeforeSymbol | StringCompareOptions.DivideAfterSymbol | StringCompareOptions.DivideBeforeNumber | StringCompareOptions.DivideAfterNumber | StringCompareOptions.DivideBeforePascalWord | StringCompareOptions.DivideBeforeBigLetter | StringCompareOptions.IgnoreSpace | StringCompareOptions.IgnoreSeparator | StringCompareOptions.IgnoreSymbol)
        {
            var rString = options.DivideToNonIgnoredWords(s)
                                .Select((word) => word.ToLower())
                                .Select(FirstCharToUpper)
                                .ToSingleString();

            return rString;
        }

        #endregion

        #region DivideToNonIgnoredWords

        /// <summary>
        /// Splits with the divide flags of options, removes characters matching its letter-ignore
        /// flags from each word and drops words left empty.
        /// </summary>
        static IEnumerable<string> DivideToNonIgnoredWords(this StringCompareOptions options, string s)
        {
            var result = options.DivideToWords(s)
                                .Select((word) => options.Remove(word))
                                .Where((word) => word != null && word.Length > 0);

            return result;
        }

        #endregion

        #region DivideToWords

        public static IEnumerable<string> DivideToWords(this StringCompareOptions divideOptions, string s)
        {
            Checker.NotNull(s);

            return DivideToWordsCore(s, DividePointTest(divideOptions));
        }

        /// <summary>
        /// Tests each boundary between s[i-1] and s[i] starting at i = 1, so no split comes before
        /// the first character. The last piece is always yielded, so an empty s gives one empty
        /// word and a non-empty s never gives an empty piece. Example: with number divisions, "ab1"
        /// gives "ab" and "1".
        /// </summary>
        static IEnumerable<string> DivideToWordsCore(string s, Predicate<string, int> division)
        {
            var start_index = 0;
            for (var i = 1; i < s.Length; i++)
            {
                if (division(s, i))
                {
                    yield return s.Substring(start_index, i - start_index);
                    start_index = i;
                }
            }
            yield return s.Substring(start_index);

            yield break;
        }

        #region DividePointTest

        /// <summary>
        /// Builds one boundary test as the OR of one test per enabled divide flag; with none
        /// enabled, every boundary is rejected and the whole string stays one word. A before-X rule
        /// splits where a non-X character is followed by an X character, and an after-X rule splits
        /// on the reverse.
        /// </summary>
        static Predicate<string, int> DividePointTest(this StringCompareOptions divideOptions)
        {
            Predicate<string, int> division = null;

            var dc_true = new Predicate<char>((_) => true);
            var dc_space = LetterIgnoreTest(true, false, false, false);
            var dc_separator = LetterIgnoreTest(false, true, false, false);
            var dc_symbol = LetterIgnoreTest(false, false, true, false);
            var dc_number = LetterIgnoreTest(false, false, false, true);
            var uppers = new Predicate<char>(char.IsUpper);
            var lowers = new Predicate<char>(char.IsLower);

            if (divideOptions.DivideBeforeSpace())
            {
                division = division.Or(DividePointTest(dc_space.Not(), dc_space));
            }

            if (divideOptions.DivideAfterSpace())
            {
                division = division.Or(DividePointTest(dc_space, dc_space.Not()));
            }

            if (divideOptions.DivideBeforeSeparator())
            {
                division = division.Or(DividePointTest(dc_separator.Not(), dc_separator));
            }

            if (divideOptions.DivideAfterSeparator())
            {
                division = division.Or(DividePointTest(dc_separator, dc_separator.Not()));
            }

            if (divideOptions.DivideBeforeSymbol())
            {
                division = division.Or(DividePointTest(dc_symbol.Not(), dc_symbol));
            }

            if (divideOptions.DivideAfterSymbol())
            {
                division = division.Or(DividePointTest(dc_symbol, dc_symbol.Not()));
            }

            if (divideOptions.DivideBeforeNumber())
            {
                division = division.Or(DividePointTest(dc_number.Not(), dc_number));
            }

            if (divideOptions.DivideAfterNumber())
            {
                division = division.Or(DividePointTest(dc_number, dc_number.Not()));
            }

            if (divideOptions.DivideBeforePascalWord())
            {
                // Pascal split: any character, then an uppercase letter that is itself followed by
                // a lowercase letter.
                division = division.Or(DividePointTest(dc_true, uppers, lowers));
            }

            if (divideOptions.DivideBeforeBigLetter())
            {
                // Big-letter split: a non-upper character followed by an upper one, so runs of
                // capitals stay together.
                division = division.Or(DividePointTest(uppers.Not(), uppers));
            }

            var rPredicate = division ?? ((s, i) => false);
            return rPredicate;
        }

        #endregion

        /// <summary>
        /// When next2 is given, the test also needs a following character, so at the last index it
        /// fails instead of reading past the end.
        /// </summary>
        static Predicate<string, int> DividePointTest(System.Predicate<char> prev, System.Predicate<char> next, System.Predicate<char> next2 = null)
        {
            Predicate<string, int> rPredicate;
            if (next2 == null)
            {
                rPredicate = (s, index) => prev(s[index - 1]) && next(s[index]);
            }
            else
            {
                rPredicate = (s, index) => prev(s[index - 1]) && next(s[index]) && (index + 1) < s.Length && next2(s[index + 1]);
            }

            return rPredicate;
        }

        #region WordCompare

        public static StringPhraseCompareResult WordCompare(string x, string y)
        {
            var r = WordCompare(x, y, StringCompareOptions.AllLetterIgnoreMode);
            return r;
        }

        /// <summary>
        /// As at the phrase level, &amp; binds tighter than |: the word-compare flags pass as
        /// given, while letter-ignore flags are narrowed to those whose characters occur in x or y.
        /// Only the word-compare part is scored, so letter-ignore flags keep being cleared while
        /// the partial-word result stays as good.
        /// </summary>
        public static StringPhraseCompareResult WordCompare(string x, string y, StringCompareOptions optionMask)
        {
            var r = CompareCore(x, y, optionMask.WordCompareMode() | optionMask.LetterIgnoreMode()
                                    &
                                    (IgnoreLettersOptionsBase(x) | IgnoreLettersOptionsBase(y)),
                IgnoreLettersOptions,
                WordCompareContains,
                (opt) => opt.WordCompareMode()
                );
            return r;
        }


        /// <summary>
        /// Removes ignored characters and swaps so that longer has at least as many characters
        /// left, with x staying longer on a tie. Under IgnoreCase it upper-cases both, then tries
        /// equality, prefix, suffix and inner containment in that order. Example: "foobar" against
        /// "Foo" with IgnoreCase and IgnoreTailLetters gives IgnoreTailLetters | IgnoreCase.
        /// </summary>
        static StringPhraseCompareResult WordCompareContains(string x, string y, StringCompareOptions ignoreOptions, StringCompareOptions optionMask)
        {
            ignoreOptions = ignoreOptions.LetterIgnoreMode();
            string longer = x, shorter = y;
            bool xIsLonger = true;

            var test = LetterIgnoreTest(ignoreOptions);
            if (test != null)
            {
                longer = x.RemoveCore(test);
                shorter = y.RemoveCore(test);
            }

            if (shorter.Length > longer.Length)
            {
                var tmpS = shorter;
                shorter = longer;
                longer = tmpS;
                xIsLonger = false;
            }

            if (ignoreOptions.IgnoreCase())
            {
                longer = longer.ToUpper();
                shorter = shorter.ToUpper();
            }

            // Words that vanish under the ignores match only each other; a vanished word against a
            // word with characters left is Different.
            if (shorter.Length == string.Empty.Length)
            {
                return (StringPhraseCompareResult)(longer.Length == string.Empty.Length ? StringCompareOptions.CompletelyEquals | ignoreOptions : StringCompareOptions.Different) | (StringPhraseCompareResult)xIsLonger;
            }

            if (longer == shorter)
            {
                return (StringPhraseCompareResult)(ignoreOptions) | (StringPhraseCompareResult)xIsLonger;
            }

            // The prefix test runs before the suffix test, so "abab" against "ab" reports
            // IgnoreTailLetters; inner containment needs both the head and the tail mode.
            if (optionMask.IgnoreTailLetters() && longer.StartsWith(shorter))
            {
                return (StringPhraseCompareResult)(StringCompareOptions.IgnoreTailLetters | ignoreOptions) | (StringPhraseCompareResult)xIsLonger;
            }

            if (optionMask.IgnoreHeadLetters() && longer.EndsWith(shorter))
            {
                return (StringPhraseCompareResult)(StringCompareOptions.IgnoreHeadLetters | ignoreOptions) | (StringPhraseCompareResult)xIsLonger;
            }

            if (optionMask.IgnoreTailLetters() && optionMask.IgnoreHeadLetters() && longer.Contains(shorter))
            {
                return (StringPhraseCompareResult)(StringCompareOptions.CompoundWordContains | ignoreOptions) | (StringPhraseCompareResult)xIsLonger;
            }

            return (StringPhraseCompareResult)StringCompareOptions.Different | (StringPhraseCompareResult)xIsLonger;
        }

        #region IgnoreLettersOptions

        /// <summary>
        /// Keeps the letter-ignore flags set in options, in LetterIgnoreOptions order; each one is
        /// a flag the word search may clear.
        /// </summary>
        static IEnumerable<StringCompareOptions> IgnoreLettersOptions(StringCompareOptions options)
        {
            var result = LetterIgnoreOptions.Where((opt) => ((opt & options) != 0));

            return result;
        }

        /// <summary>
        /// IgnoreCase is offered only when s has a lowercase letter, and each other flag only when
        /// s holds characters of its kind. Example: "AB-1" gives IgnoreNumber | IgnoreSeparator.
        /// </summary>
        static StringCompareOptions IgnoreLettersOptionsBase(string s)
        {
            var baseOption = StringCompareOptions.CompletelyEquals;
            if (s.Any(char.IsDigit))
            {
                baseOption |= StringCompareOptions.IgnoreNumber;
            }

            if (s.Any(char.IsSymbol))
            {
                baseOption |= StringCompareOptions.IgnoreSymbol;
            }

            if (s.Any(IsSeparator))
            {
                baseOption |= StringCompareOptions.IgnoreSeparator;
            }

            if (s.Any(IsSpace))
            {
                baseOption |= StringCompareOptions.IgnoreSpace;
            }

            if (s.Any(char.IsLower))
            {
                baseOption |= StringCompareOptions.IgnoreCase;
            }

            return baseOption;
        }

        #endregion

        #endregion

        #region Remove

        /// <summary>
        /// With no space, separator, symbol or number flag set, the test is null and s comes back
        /// as is; IgnoreCase has no effect here.
        /// </summary>
        public static string Remove(this StringCompareOptions ignoreOptions, string s)
        {
            Checker.NotNull(s);

            var ignore = ignoreOptions.LetterIgnoreTest();
            var r = ignore == null ? s : s.RemoveCore(ignore);

            return r;
        }

        /// <summary>
        /// Returns the same instance when no character matches the test.
        /// </summary>
        static string RemoveCore(this string s, Predicate<char> ignore)
        {
            if (s.Any(ignore.Invoke))
            {
                string rString;
                rString = new string(s.Where((c) => !ignore(c)).ToArray());
                return rString;
            }

            return s;
        }

        #endregion

        #region LetterIgnoreTest

        static Predicate<char> LetterIgnoreTest(this StringCompareOptions ignoreOptions)
        {
            var r = LetterIgnoreTest(ignoreOptions.IgnoreSpace(), ignoreOptions.IgnoreSeparator(), ignoreOptions.IgnoreSymbol(), ignoreOptions.IgnoreNumber());

            return r;
        }

        /// <summary>
        /// Returns null when no category is requested, and callers check for null before using it.
        /// </summary>
        static Predicate<char> LetterIgnoreTest(bool isSpace, bool isSeparator, bool isSymbol, bool isNumber)
        {
            Predicate<char> ignore = null;

            if (isSpace)
            {
                ignore = ignore.Or(IsSpace);
            }

            if (isSeparator)
            {
                ignore = ignore.Or(IsSeparator);
            }

            if (isSymbol)
            {
                ignore = ignore.Or(char.IsSymbol);
            }

            if (isNumber)
            {
                ignore = ignore.Or(char.IsDigit);
            }

            return ignore;
        }

        /// <summary>
        /// Any Unicode punctuation, such as '-', ',' or '(', counts as a separator.
        /// </summary>
        static bool IsSeparator(char c)
        {
            var r = char.IsPunctuation(c) || c == '.';
            return r;
        }

        /// <summary>
        /// Unicode space, line and paragraph separators count as space, and so do control
        /// characters such as tab and newline.
        /// </summary>
        static bool IsSpace(char c)
        {
            return char.IsSeparator(c) || char.IsControl(c);
        }


        #endregion

        #endregion

        #endregion
    }
}
