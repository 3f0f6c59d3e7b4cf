/*
 * Provides lazy generic sequences: an endless prime enumerator built on OperationInfo's arithmetic
 * delegates for T, two producers of index combinations, and endless or condition-bounded
 * generators. Public methods check their arguments and then hand off to private iterators, so bad
 * arguments throw at the call rather than at the first MoveNext. Several sequences never end and
 * must be bounded by the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PelsaVan.Arithmetic
{
    public static class Sequence
    {
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        new public static bool Equals(object objA, object objB)
        {
            return System.Object.Equals(objA, objB);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        new public static bool ReferenceEquals(object objA, object objB)
        {
            return System.Object.ReferenceEquals(objA, objB);
        }

        /// <summary>
        /// 素数の列挙子を提供します。
        /// </summary>
        /// <typeparam name="T">列挙する要素の型。</typeparam>
        /// <param name="sync">複数スレッドに対応するかどうか。</param>
        /// <returns>素数の列挙子。</returns>
        public static IEnumerable<T> NaturalNumber<T>(bool sync = false)
        {
            var info = OperationInfo.Info<T>();
            Checker.ArgumentNotNull(info.Add);
            Checker.ArgumentNotNull(info.Modulo);
            Checker.ArgumentNotNull(info.Sqrt);

            // Seeded with 2 and 3 and captured by the returned iterator, so every enumerator of
            // one returned sequence shares the primes already found.
            var primes = new SortedSet<T>(info);

            primes.Add(info.ConstInt(2));
            primes.Add(info.ConstInt(3));

            var e = sync
                ? NaturalNumberSyncCore(primes, info)
                : NaturalNumberCore(primes, info);

            return e;
        }
        
        private static IEnumerable<T> NaturalNumberCore<T>(SortedSet<T> primes, OperationInfo<T> info)
        {
            var add = OperationInfo.Func<T>.Add;
            var mod = OperationInfo.Func<T>.Modulo;
            var sqrt = OperationInfo.Func<T>.Sqrt;

            var one = info.ConstInt(1);
            foreach (var n in primes)
            {
                yield return n;
            }

            // Candidates start one above the largest prime in the set, which is 4 for a fresh set.
            var cand = add(primes.Max, one);
            // The lambda captures the variable cand rather than its value, so it always tests the
            // current candidate; it is true when nn does not divide it.
            Func<T, bool> TrialDivision = (nn) => !info.IsSameValue(mod(cand, nn), 0);
            while (true)
            {
                // Only primes up to the square root are tried, and TakeWhile stops at the first
                // larger prime because the sorted set enumerates in ascending order. For 25 with a
                // root of 5, the primes 2, 3 and 5 are tried, 5 divides it, and 25 is skipped.
                var last_check = sqrt(cand);
                Func<T, bool> takeCondition = (nn) => info.Compare(nn, last_check) <= 0;
                // All finishes walking the set before Add runs, so the set is never changed
                // mid-enumeration.
                if (primes.TakeWhile(takeCondition).All(TrialDivision))
                {
                    primes.Add(cand);
                    yield return cand;
                }

                cand = add(cand, one);
            }
        }

        private static IEnumerable<T> NaturalNumberSyncCore<T>(SortedSet<T> primes, OperationInfo<T> info)
        {
            var add = OperationInfo.Func<T>.Add;
            var mod = OperationInfo.Func<T>.Modulo;
            var sqrt = OperationInfo.Func<T>.Sqrt;

            var one = info.ConstInt(1);

            // Starts at 2, so a value already in the set, whether a seed or a prime found by
            // another enumerator, is yielded without being tested again.
            var cand = add(one, one);
            Func<T, bool> TrialDivision = (nn) => !info.IsSameValue(mod(cand, nn), 0);
            while (true)
            {
                var all = false;
                bool contains;
                // Every access to the shared set takes a lock on the set itself.
                lock (primes) { contains = primes.Contains(cand); }
                if (!contains)
                {
                    // The lock is released between the check and this test, so another thread may
                    // add cand in between; SortedSet.Add then returns false for the duplicate.
                    lock (primes)
                    {
                        var last_check = sqrt(cand);
                        Func<T, bool> takeCondition = (nn) => info.Compare(nn, last_check) <= 0;
                        all = primes.TakeWhile(takeCondition).All(TrialDivision);
                        if (all)
                        {
                            primes.Add(cand);
                        }
                    }
                }
                else
                {
                    all = true;
                }
                if (all)
                {
                    yield return cand;
                }

                cand = add(cand, one);
            }
        }

        /// <summary>
        /// 組み合わせを生成します。
        /// </summary>
        /// <param name="from">組み合わせの元となるリストの要素数</param>
        /// <param name="take">1つの組み合わせの長さ</param>
        /// <param name="containsInvalidIndex">組み合わせの中に「無効」の印も導入するかどうか。</param>
        /// <returns>生成して返します。</returns>
        public static IEnumerable<IEnumerable<int>> Combination(int from, int take, bool containsInvalidIndex = false)
        {
            // Starts from a pair holding an empty index list with key 0; the key is the lowest
            // index the next position may take.
            var first = TypeInference.Cash<KeyValuePair<int, IEnumerable<int>>>(
                    TypeInference.Cash<IEnumerable<int>>(Enumerable.Empty<int>()).WithKey(0))
                    .Repeat(1);
            {
                // Inside checked, int overflow throws OverflowException; the lambdas run only when
                // the result is enumerated.
                checked
                {
                    for (int i = 0; i < take; i++)
                    {
                        first = first.SelectMany(next_indexes =>
                        {
                            // Each pass extends every partial list by one index taken from key
                            // upward, with a count of from - key - (take - i), and gives the new
                            // list the key index + 1, so later indexes are strictly larger.
                            var ret = Enumerable.Range(next_indexes.Key, from - next_indexes.Key - (take - i))
                                .Select(index => TypeInference.Cash<IEnumerable<int>>(Enumerable2.ConcatItem(next_indexes.Value, index)).WithKey(index + 1));
                            if (containsInvalidIndex)
                            {
                                // The -1 marker is offered as one more choice, and its list keeps
                                // the old key, so the marker uses up no index.
                                ret = Enumerable2.ConcatItem(ret, TypeInference.Cash<IEnumerable<int>>(Enumerable2.ConcatItem(next_indexes.Value, -1)).WithKey(next_indexes.Key));
                            }
                            return ret;
                        });
                    }
                }

                var reuse = first
                    .Select(margin_enum => margin_enum.Value);

                return reuse;
            }
        }

        /// <summary>
        /// dim 要素のリストから、rank でいくつずつリストに入れて組み合わせを作ったときに作られる組み合わせを返します。
        /// 例えば、rank に 3 を指定すると、ABCd の 4 要素のリストから rank が 3 の要素数 4 個の組み合わせを求めます。
        /// 今、リスト xs = {'A','B','C','D'} における要素の添え字を i としましょう。
        /// このとき、列挙される組み合わせは、{0, 1, 2}、{0, 1, 3}、{0, 2, 3}、{1, 2, 3} になります。
        /// 重複を許さず、順序を無視して考えるので、{1, 2, 0} など、重複する組み合わせは結果に含まれません。
        /// </summary>
        /// <param name="dim">元となるリストの要素数。</param>
        /// <param name="rank">1つの組み合わせの要素数。</param>
        /// <returns>添え字の組み合わせの列挙子。</returns>
        public static IEnumerable<IEnumerable<int>> Conbinations(int dim, int rank)
        {
            Checker.ArgumentTrue(rank > 0);
            Checker.ArgumentTrue(dim > 0);

            // The core is an iterator, so without this split the checks above would not run until
            // enumeration.
            var core = ConbinationsCore(dim, rank);

            return core;
        }

        private static IEnumerable<IEnumerable<int>> ConbinationsCore(int dim, int rank)
        {
            var n  = dim;
            // Begins with {0 .. rank-1}; if rank exceeds dim, the loop never runs and nothing is
            // yielded.
            var idxs = Enumerable.Range(0, rank).ToArray();
            while (rank <= n)
            {
                // A copy is yielded because idxs is changed in place afterwards.
                yield return idxs.ToArray();

                // Finds the rightmost position that can still grow, where ii is the largest value
                // position i may hold. For dim 4 and rank 3 after {0, 1, 3}, position 2 is at its
                // limit of 3, so position 1 (limit 2) is chosen.
                int i  = rank - 1;
                int ii = n - 1;
                while (i >= 0)
                {
                    if (idxs[i] >= ii)
                    {
                        ii = idxs[i] - 1;
                        i--;
                    }
                    else
                    {
                        break;
                    }
                }
                if (i < 0) break;

                // Every later position is reset to consecutive values, so {0, 1, 3} becomes {0, 2,
                // 3}.
                idxs[i]++;
                for (int j = i + 1; j < idxs.Length; j++)
                {
                    idxs[j] = idxs[j - 1] + 1;
                }
            }
        }

        /// <summary>
        /// 無限列を生成します。
        /// 全て同じ要素を返します。
        /// IEnumerable&lt;TResult&gt;.Select&lt;TSource,TResult&gt;
        /// などと共に用いて、
        /// 「無限回再生(loop)」できます。
        /// </summary>
        /// <typeparam name="TSource">列挙される要素の型。</typeparam>
        /// <param name="item">列挙される要素。</param>
        /// <returns>無限列挙子</returns>
        public static IEnumerable<TSource> Loop<TSource>(TSource item)
        {
            while (true)
            {
                yield return item;
            }
        }

        /// <summary>
        /// 0 からの無限列を生成します。
        /// </summary>
        /// <returns>無限列挙子</returns>
        public static IEnumerable<int> Loop()
        {
            // Starting at -1 makes the first pre-increment yield 0.
            for (int i = -1; true;)
            {
                yield return ++i;
            }
        }

        /// <summary>
        /// 無限列 または 指定回数の繰り返し処理を定義する子を生成します。
        /// </summary>
        /// <typeparam name="TSource">列挙する型。</typeparam>
        /// <param name="first">列挙開始の値を与えます。</param>
        /// <param name="takeWhile">継続条件を与えます。継続条件を無視したい場合は null を指定してください。</param>
        /// <param name="nextSelector">次に生成する値を与えます。</param>
        /// <returns>指定された挙動に従う列挙子</returns>
        public static IEnumerable<TSource> For<TSource>(TSource first, Predicate<TSource> takeWhile, Func<TSource, TSource> nextSelector)
        {
            Checker.ArgumentNotNull(nextSelector);
            var ret = takeWhile == null
                ? ForCore(first, nextSelector)
                : ForCore(first, takeWhile, nextSelector);
            return ret;
        }

        private static IEnumerable<TSource> ForCore<TSource>(TSource first, Func<TSource, TSource> nextSelector)
        {
            var current = first;
            while (true)
            {
                // nextSelector runs only when the next element is requested, so first is yielded
                // without calling it.
                yield return current;
                current = nextSelector(current);
            }
        }

        private static IEnumerable<TSource> ForCore<TSource>(TSource first, Predicate<TSource> takeWhile, Func<TSource, TSource> nextSelector)
        {
            var current = first;
            // The condition is tested before every yield, so if first fails, nothing is produced.
            while (takeWhile(current))
            {
                yield return current;
                current = nextSelector(current);
            }
        }
    }
}
