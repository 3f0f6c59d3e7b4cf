namespace PelsaVan.Tests.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PelsaVan.Arithmetic;
    using PelsaVan.ComponentModel;
    using PelsaVan.Linq;
    using PelsaVan.Numerics;
    using Xunit;
    using Assert = Xunit.Assert;

    public class IndexesTests
    {
        static int[] A(IEnumerable<int> s) => s.ToArray();

        /// <summary>
        /// Reads each tuple through the indexer, so one string per tuple.
        /// </summary>
        static string Tuples(SignalIndexes s)
        {
            var seen = new List<string>();
            while (s.MoveNext()) { seen.Add(string.Concat(s.Indexes.Select(i => s[i]))); }
            return string.Join(" ", seen);
        }

        static string Permutations(SignalSelectableIndexes s)
        {
            var seen = new List<string>();
            while (s.MoveNext()) { seen.Add(string.Concat(A(s)) + ":" + s.Sign); }
            return string.Join(" ", seen);
        }

        [Fact]
        public void IndexTuplesAndPermutationsWithSigns()
        {
            var tuples = new SignalIndexes(2, 3);
            tuples.Reset();
            // Two positions with values 0..2 give 3^2 = 9 tuples, the first position changing
            // fastest.
            Assert.Equal("00 10 20 01 11 21 02 12 22", Tuples(tuples));
            // 201 is an even permutation (1), 102 one swap (-1), a repeated value gives 0, and so
            // does null.
            Assert.Equal(new[] { 1, -1, 0, 0 }, new[] { new[] { 2, 0, 1 }, new[] { 1, 0, 2 }, new[] { 0, 0, 1 }, null }.Select(SignalIndexes.CalSign));

            Assert.Equal("012:1 021:-1 102:-1 120:1 210:-1 201:1", Permutations(new SignalSelectableIndexes(3)));
        }

        [Fact]
        public void TupleIterationStartsAtZerosWithoutReset()
        {
            // S3: the first tuple was skipped unless Reset() was called first
            Assert.Equal("00 10 01 11", Tuples(new SignalIndexes(2, 2)));
        }

        [Fact]
        public void TupleSkipZerosLowerDigitsAndCarries()
        {
            var s = new SignalIndexes(3, 2);
            s.Reset();
            // After this tuple is 000; setting position 0 makes it 100.
            s.MoveNext();
            s[0] = 1;
            // MoveNext(1) zeros the positions below 1 and advances position 1: 100 becomes 010.
            Assert.True(s.MoveNext(1));
            Assert.Equal(new[] { 0, 1, 0 }, A(s));
            s[1] = 1;
            // Position 1 is already at its top value, so it carries: 010 becomes 001.
            Assert.True(s.MoveNext(1));
            Assert.Equal(new[] { 0, 0, 1 }, A(s));
            // Position 3 is past the last of three positions, so there is nothing to advance.
            Assert.False(s.MoveNext(3));
        }

        [Fact]
        public void UnselectedPositionsStayFixedAndSignsFollowThePermutation()
        {
            var s = new SignalSelectableIndexes(4);
            // Position 0 is left out of the order, so SelectionDim counts 3 and gives 3! = 6
            // orders, all starting with 0.
            s.IsSelected(0, false);
            s.Reset();
            Assert.Equal(3, s.SelectionDim);
            var seen = new List<string>();
            while (s.MoveNext())
            {
                seen.Add(string.Concat(A(s)));
                Assert.Equal(SignalIndexes.CalSign(A(s)), s.Sign);
            }
            Assert.Equal(6, seen.Distinct().Count());
            Assert.All(seen, p => Assert.StartsWith("0", p));
        }

        [Fact]
        public void ForEachOrderPrunesPrefixAndOrderPermutesArray()
        {
            var s = new SignalSelectableIndexes(3);
            var seen = new List<string>();
            // The predicate rejects one prefix, so five of the six orders remain and 120 is never
            // reached.
            s.ForEachOrder((c, i) => !(c == 0 && i == 1), sign => seen.Add(string.Concat(A(s))));
            Assert.Equal(new[] { "012", "021", "102", "210", "201" }, seen);

            var o = new SignalSelectableIndexes(3);
            // Each set swaps with the position that held the value, so the indexes stay a
            // permutation.
            o[0] = 1; o[1] = 2;
            Assert.Equal(new[] { 1, 2, 0 }, A(o));
            var array = new[] { "a", "b", "c" };
            // Order moves item o[k] to slot k: a b c becomes b c a, and the indexes stay as they
            // are.
            o.Order(array);
            Assert.Equal(new[] { "b", "c", "a" }, array);
            Assert.Equal(new[] { 1, 2, 0 }, A(o));
        }

        [Fact]
        public void SetSwapAndSortKeepRawPositionsAndSign()
        {
            // S4: the setter and Swap moved selection positions, not raw ones
            var s = new SignalSelectableIndexes(3);
            s.IsSelected(0, false);
            s.Reset();
            // Position 0 is unselected yet swapped on its raw position: 012 becomes 102, one swap,
            // sign -1.
            s[0] = 1;
            Assert.Equal(new[] { 1, 0, 2 }, A(s));
            Assert.Equal(-1, s.Sign);
            // S7: Sort left the sign of the order before it
            s.Sort((a, b) => a.CompareTo(b));
            Assert.Equal(new[] { 0, 1, 2 }, A(s));
            Assert.Equal(1, s.Sign);
        }

        [Fact]
        public void DictionaryViewCountsAndCopiesItsPairs()
        {
            // S5: CopyTo at an offset, S6: Count of a selection
            var s = new SignalIndexes(3);
            s[0] = 1; s[1] = 2; s[2] = 0;
            // Two leading items make AddRange copy the pairs at offset 2, so the values read 0, 0,
            // 1, 2, 0.
            var list = new List<KeyValuePair<int, int>> { default, default };
            list.AddRange((IDictionary<int, int>)s);
            Assert.Equal(new[] { 0, 0, 1, 2, 0 }, list.Select(p => p.Value));

            var sel = new SignalSelectableIndexes(3);
            sel.IsSelected(1, false);
            // The unselected key 1 is left out of both enumeration and ContainsKey.
            var pairs = ((IDictionary<int, int>)sel).ToArray();
            Assert.Equal(new[] { 0, 2 }, pairs.Select(p => p.Key));
            Assert.False(((IDictionary<int, int>)sel).ContainsKey(1));
        }
    }

    public class BitLogicTests
    {
        [Fact]
        public void IntegerBitMath()
        {
            // Floor of the root: 46340^2 = 2147395600 <= 2147483647 < 46341^2 = 2147488281.
            Assert.Equal(46340, BitLogic.Sqrt(int.MaxValue));
            Assert.Equal(3037000499L, BitLogic.Sqrt(long.MaxValue));
            // Floor of the logarithm: 65535 < 2^16 gives 15, 999 < 10^3 gives 2.
            Assert.Equal(new[] { 15, 16, 2 }, new[] { BitLogic.Log(65535, 2), BitLogic.Log(65536, 2), BitLogic.Log(999, 10) });
            // -1 is read as unsigned, so its top bit is 31 (63 for long).
            Assert.Equal(new[] { 10, 31 }, new[] { BitLogic.Log2(1024), BitLogic.Log2(-1) });
            Assert.Equal(63L, BitLogic.Log2(-1L));
            // Negative exponents give 1 / x^n in integers: (-1)^-3 = -1, 2^-1 truncates to 0.
            Assert.Equal(new[] { 1024, -1, 0 }, new[] { BitLogic.Pow(2, 10), BitLogic.Pow(-1, -3), BitLogic.Pow(2, -1) });
            // 1 shifted left 4 takes the top 4 bits of the second value into its low end: 0x1F.
            Assert.Equal(0x1F, BitLogic.BitHiShift(1, unchecked((int)0xF0000000), 4));
            // 0x10 shifted right 4 takes the low 4 bits of the first value into its top:
            // 0xF0000001.
            Assert.Equal(unchecked((int)0xF0000001), BitLogic.BitLoShift(0xF, 0x10, 4));
            // -1 read as unsigned is 2^32 - 1.
            Assert.Equal(4294967295d, BitLogic.Unsign(-1));
            // As unsigned, -1 is the largest value, so 1 is smaller.
            Assert.True(BitLogic.LeftIsSmallUnsigned(1, -1));
            // ModAdd(-1, 5) is the non-negative remainder 4; ModAbs(-1, 5) gives 1.
            Assert.Equal(new[] { 4, 1 }, new[] { BitLogic.ModAdd(-1, 5), BitLogic.ModAbs(-1, 5) });
        }

        [Fact]
        public void BitExchangeReversesBits()
        {
            // S1: the six stages were OR-ed together instead of applied in turn
            Assert.Equal(unchecked((int)0x80000000), BitLogic.BitExchange(1));
            // Bit reversal: bit 0 goes to bit 31 and bit 31 to bit 0, over 64 bits for long, so a
            // value in the low half lands in the high half.
            Assert.Equal(0x1E6A2C48, BitLogic.BitExchange(0x12345678));
            Assert.Equal(long.MinValue, BitLogic.BitExchange(1L));
            Assert.Equal(0x1E6A2C48L << 32, BitLogic.BitExchange(0x12345678L));
        }

        [Fact]
        public void Mod2DMapsIntoMinusRootToRoot()
        {
            // S2: x = ±root came out as 0
            Assert.Equal(new[] { -180, -180, -170, 0, 10 }, new[] { 180, -180, 190, 360, 10 }.Select(x => BitLogic.Mod2D(x, 180)));
            Assert.Equal(-180L, BitLogic.Mod2D(180L, 180));
            Assert.Equal(-180L, BitLogic.Mod2D(180L, 180L));
        }
    }

    public class IndexedTests
    {
        [Fact]
        public void IndexedValuesCompareByIndexThenElement()
        {
            Assert.Equal("2:x", new Indexed<string>(2, "x").ToString());
            // Converted from a bare element, the index is -1 and the value is invalid.
            Indexed<string> y = "y";
            Assert.False(y.IsValid);
            Indexed<string> z = new KeyValuePair<int, string>(1, "z");
            // Ordered by index first, so the -1 entry sorts before 1 and 2.
            var sorted = new[] { new Indexed<string>(2, "x"), y, z }.OrderBy(v => v).Select(v => v.ToString());
            Assert.Equal(new[] { "-1:y", "1:z", "2:x" }, sorted);

            Assert.Equal("[4, 3]", new Indexes2(3, 4).Offset(1, -1).ToString());
            // The default value prints as [-1, -1].
            Assert.Equal("[-1, -1]", default(Indexes2).ToString());
            Assert.False(new Indexes2(0, 5).IsValid);
            Assert.Equal(new System.Drawing.Point(2, 7), ((Indexes2)Tuple.Create(2, 7)).ToPoint());
        }
    }

    public class SequenceTests
    {
        static string Show(IEnumerable<IEnumerable<int>> sets) => string.Join(" ", sets.Select(c => string.Join(",", c)));

        [Fact]
        public void PrimesCombinationsAndLoops()
        {
            var primes = new[] { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37 };
            // Both overloads must yield the same first twelve primes.
            Assert.Equal(primes, Sequence.NaturalNumber<int>().Take(12));
            Assert.Equal(primes, Sequence.NaturalNumber<int>(true).Take(12));
            Assert.Equal("0,1,2 0,1,3 0,2,3 1,2,3", Show(Sequence.Conbinations(4, 3)));
            Assert.Equal("0,1 0,2 0,-1 1,2 1,-1 2,-1 -1,0 -1,1 -1,2 -1,-1", Show(Sequence.Combination(3, 2, true)));
            Assert.Equal("0,1 0,2 0,3 1,2 1,3 2,3", Show(Sequence.Combination(4, 2)));
            // Start 1, keep while below 100, times 3: after 81 comes 243, which stops.
            Assert.Equal(new[] { 1, 3, 9, 27, 81 }, Sequence.For(1, x => x < 100, x => x * 3));
            // Loop never ends by itself, so Take bounds it.
            Assert.Equal(new[] { 0, 1, 2 }, Sequence.Loop().Take(3));
        }

        [Fact]
        public void CombinationsLongerThanTheListAreNone()
        {
            // S20
            Assert.Empty(Sequence.Conbinations(2, 3));
        }
    }

    public class MatchingTests
    {
        /// <summary>
        /// One string per match, the matched items joined, matches split by '|'.
        /// </summary>
        static string Spans<T>(IEnumerable<Tuple<T[], IDictionary<T, List<T>>>> found)
            => string.Join("|", found.Select(t => string.Concat(t.Item1)));

        static IEnumerable<KeyValuePair<MatchingPatternTypes, char>> P(params (MatchingPatternTypes, char)[] items)
            => items.Select(i => new KeyValuePair<MatchingPatternTypes, char>(i.Item1, i.Item2));

        [Fact]
        public void PatternMatchingWithWildcardsAndRepeats()
        {
            var cmp = EqualityComparer<char>.Default;
            // An empty wildcard set means literal matching; the two matches do not overlap.
            Assert.Equal("ab|ab", Spans("abcabd".PatternMatching("ab", cmp, "")));
            var found = "xaybz".PatternMatching("a*b", cmp, "*").Single();
            Assert.Equal("ayb", string.Concat(found.Item1));
            // Item2 maps each wildcard to the items it took.
            Assert.Equal("y", string.Concat(found.Item2['*']));
            var twice = "abca".PatternMatching("xbcx", cmp, "x").Single();
            Assert.Equal("abca", string.Concat(twice.Item1));
            // The wildcard took 'a' at both ends, but appears once as a key.
            Assert.Equal(new[] { 'x' }, twice.Item2.Keys);
            // Wide gives a match at each start: aaab, aab, ab.
            Assert.Equal("aaab|aab|ab", Spans("aaab".PatternMatching(P((MatchingPatternTypes.Repeat | MatchingPatternTypes.RepeatAsLong, 'a'), (MatchingPatternTypes.Equal, 'b')), cmp, PatternMatchingOption.Wide)));
            // EmptyOrEqual matches nothing here, so "ab" matches directly.
            Assert.Equal("ab", Spans("xaby".PatternMatching(P((MatchingPatternTypes.Equal, 'a'), (MatchingPatternTypes.EmptyOrEqual, 'z'), (MatchingPatternTypes.Equal, 'b')), cmp)));
        }

        [Fact]
        public void DistinctRangesDoNotOverlapAndEmptyInputMatchesNothing()
        {
            var cmp = EqualityComparer<char>.Default;
            // S8: the next search started inside the previous match
            Assert.Equal("ab|ab", Spans("abab".PatternMatching("*b", cmp, "*")));
            Assert.Equal("ab", Spans("aab".PatternMatching("ab", cmp, "")));
            // S9: empty input was matched against default(T)
            Assert.Empty(new int[0].PatternMatching(new[] { 0 }, EqualityComparer<int>.Default, new int[0]));
            Assert.Empty("".PatternMatching("*", cmp, "*"));
            // S10: a failed branch left its items in the next result
            Assert.Equal("abc", Spans("abc".PatternMatching("*c", cmp, "*")));
        }

        [Fact]
        public void AnyAsLongIsGreedy()
        {
            // S13
            var cmp = EqualityComparer<char>.Default;
            // Any stops at the first 'b'; AnyAsLong runs to the last one.
            Assert.Equal("axb", Spans("axbxb".PatternMatching(P((MatchingPatternTypes.Equal, 'a'), (MatchingPatternTypes.Any, '*'), (MatchingPatternTypes.Equal, 'b')), cmp)));
            Assert.Equal("axbxb", Spans("axbxb".PatternMatching(P((MatchingPatternTypes.Equal, 'a'), (MatchingPatternTypes.AnyAsLong, '*'), (MatchingPatternTypes.Equal, 'b')), cmp)));
        }

        [Fact]
        public void PatternOfOnlyEmptyIsRejected()
        {
            // ToArray forces enumeration, so the check runs whether it is eager or deferred.
            Assert.ThrowsAny<ArgumentException>(() => "ab".PatternMatching(P((MatchingPatternTypes.Empty, 'a')), EqualityComparer<char>.Default).ToArray());
        }
    }

    public class NodeIteratorTests
    {
        [Fact]
        public void NodeIteratorsOverListsEnumerablesAndLinkedLists()
        {
            var it = new List<int> { 1, 2, 3 }.GetNodeIterator();
            // The iterator is on the first item at once, without MoveNext.
            Assert.Equal("[0:1]", it.ToString());
            // The copy moves on its own; the source stays at index 0.
            var copy = it.StartsAtCurrent();
            Assert.True(copy.MoveNext());
            Assert.Equal((1, 2), (copy.Index, copy.Current));
            Assert.Equal((0, 1), (it.Index, it.Current));
            Assert.Equal(new[] { 2, 3 }, it.AfterAllItems());

            var walked = new List<string>();
            var e = Enumerable.Range(5, 3).GetNodeIterator();
            // do-while, because the first item is current before any MoveNext.
            do { walked.Add(e.Index + ":" + e.Current); } while (e.MoveNext());
            Assert.Equal(new[] { "0:5", "1:6", "2:7" }, walked);
            // Past the end, Index is int.MaxValue and Current the default.
            Assert.Equal((int.MaxValue, 0), (e.Index, e.Current));
            Assert.True(e.Reset());
            Assert.Equal((0, 5), (e.Index, e.Current));

            var linked = new LinkedList<char>("xyz").GetNodeIterator();
            Assert.True(linked.MoveNext());
            var rest = linked.StartsAtCurrent();
            Assert.Equal(new[] { 'z' }, rest.AfterAllItems());
            Assert.True(linked.MoveNext());
            Assert.False(linked.MoveNext());
            Assert.True(linked.Reset());
            Assert.Equal('x', linked.Current);
            // The copy resets to where rest started, 'y', not to the list head.
            Assert.Equal('y', rest.CopyReseted().Current);

            // An empty list has nothing to reset to, so Reset returns false.
            Assert.False(new List<int>().GetNodeIterator().Reset());
        }

        [Fact]
        public void FinishedIteratorPrintsInvalid()
        {
            // S14
            var it = new[] { 1 }.GetNodeIterator();
            it.MoveNext();
            Assert.DoesNotContain(int.MaxValue.ToString(), it.ToString());
        }
    }

    public class CrossDictionaryTests
    {
        [Fact]
        public void TwoKeyDictionaryAndProjectedView()
        {
            // Missing key pairs read as the given default rather than throwing.
            var cd = CrossDictionary<string, int, double>.Create(@default: -1);
            cd["a", 1] = 1.5; cd["a", 2] = 2.5; cd["b", 1] = 3.5;
            Assert.Equal(-1, cd["b", 2]);
            Assert.True(cd.ContainsKey("a", 2));
            Assert.False(cd.ContainsKey("c", 1));
            Assert.Equal(3, cd.Dim);
            Assert.Equal(new[] { "a", "b" }, cd.GetOuterKeys());
            Assert.Equal(new[] { 1, 2 }, cd.GetInnerKeys());
            Assert.Equal(new[] { Tuple.Create("a", 1), Tuple.Create("a", 2), Tuple.Create("b", 1) }, cd.Indexes);

            // The view maps on read; a missing pair gives the view's own default -9, not -1 * 2.
            var view = cd.SelectValues(v => (int)(v * 2), -9);
            Assert.Equal(5, view["a", 2]);
            Assert.Equal(-9, view["z", 1]);
            // Values 1.5, 2.5, 3.5 doubled and cast give 3, 5, 7.
            Assert.Equal(new[] { 3, 5, 7 }, (IEnumerable<int>)view);
            Assert.ThrowsAny<NotSupportedException>(() => view["a", 1] = 0);
            Assert.True((((IDimension)view).Type & TensorTypes.EditModeReadOnly) == TensorTypes.EditModeReadOnly);
        }
    }

    public class PoolTests
    {
        public class Single : StaticInstance<Single>
        {
            /// <summary>
            /// The delay widens the window in which the threads race on first creation.
            /// </summary>
            public Single() { System.Threading.Thread.Sleep(100); }
            public static Single Item => ItemCore;
        }

        [Fact]
        public void PooledContainersAndPerTypeSingletons()
        {
            var queue = StaticContainer<Queue<string>>.Take();
            queue.Enqueue("x");
            StaticContainer<Queue<string>>.Return(queue);
            Assert.Same(queue, StaticContainer<Queue<string>>.Take());
            // The pool is empty again, so Take makes a new container.
            Assert.NotSame(queue, StaticContainer<Queue<string>>.Take());

            // first calls from several threads at once all get the one instance, none gets null
            var items = new Single[4];
            var threads = Enumerable.Range(0, items.Length).Select(i => new System.Threading.Thread(() => items[i] = Single.Item)).ToArray();
            foreach (var t in threads) { t.Start(); }
            foreach (var t in threads) { t.Join(); }
            Assert.NotNull(items[0]);
            Assert.All(items, item => Assert.Same(items[0], item));
            Assert.Same(items[0], Single.Item);
        }
    }
}
