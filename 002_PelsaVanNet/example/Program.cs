using System;
using System.Collections.Generic;
using System.Linq;
using PelsaVan.Arithmetic;
using PelsaVan.ComponentModel;
using PelsaVan.Linq;
using PelsaVan.Reflection;

namespace PelsaVan.Example
{
    /// <summary> Calls a few of the library's jobs and prints their results. </summary>
    public static class Program
    {
        public static void Main()
        {
            // permutations of three positions, each with its sign
            var order = new SignalSelectableIndexes(3);
            // The first MoveNext returns true without stepping, so the line reads 012+ 021- 102-
            // 120+ 210- 201+.
            var permutations = new List<string>();
            while (order.MoveNext())
            {
                // The cast makes Concat join the slot values, e.g. 021.
                permutations.Add(string.Concat((IEnumerable<int>)order) + (order.Sign > 0 ? "+" : "-"));
            }
            Console.WriteLine("permutations: " + string.Join(" ", permutations));

            // integer bit math
            Console.WriteLine("sqrt(2^31-1) = " + BitLogic.Sqrt(int.MaxValue) + ", log2(1024) = " + BitLogic.Log2(1024)
                + ", reversed bits of 1 = 0x" + BitLogic.BitExchange(1).ToString("X8"));

            // sequences
            Console.WriteLine("primes: " + string.Join(",", Sequence.NaturalNumber<int>().Take(10)));
            // Choosing 3 of 4 gives four subsets.
            Console.WriteLine("3 of 4: " + string.Join(" ", Sequence.Conbinations(4, 3).Select(c => "{" + string.Join(",", c) + "}")));

            // pattern matching with a wildcard
            foreach (var match in "xaybzaqqb".PatternMatching("a*b", EqualityComparer<char>.Default, "*"))
            {
                Console.WriteLine("match: " + string.Concat(match.Item1) + " (* = " + string.Concat(match.Item2['*']) + ")");
            }

            // a two-key dictionary and its projected view
            var prices = CrossDictionary<string, int, double>.Create(@default: 0);
            prices["tea", 1] = 1.5; prices["tea", 2] = 2.5; prices["cake", 1] = 3;
            var doubled = prices.SelectValues(v => v * 2);
            Console.WriteLine("tea x2 = " + doubled["tea", 2] + ", cake x2 = " + doubled["cake", 2] + ", entries = " + prices.Dim);

            // the library's own test runner over the [Test] methods of this program
            var runner = new TestSuiteInvoker();
            runner.AddClass(typeof(Program));
            // InvokeAll reports success by returning null, as this check reads it.
            Console.WriteLine("test suite: " + (runner.InvokeAll(4) == null ? "passed" : "failed"));
        }

        /// <summary> Run by <see cref="TestSuiteInvoker"/> for n = 0..3. </summary>
        [Test]
        public static void SquareRootIsExact(int n)
        {
            // Must hold exactly, e.g. n 3 gives Sqrt(9) equal to 3.
            Assert.Equals(n, BitLogic.Sqrt(n * n));
        }
    }
}
