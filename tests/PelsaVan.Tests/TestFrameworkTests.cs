/*
 * Tests the assertion helpers, the reflection-based test runner and the method timer by running
 * each call and answering the modal dialogs it opens. Dialogs.Answer runs a body on the calling
 * thread. Meanwhile a Windows Forms timer, which ticks only while a message loop is pumping,
 * answers each new modal form in turn. The modal dialog's own loop is what pumps it here. Failures
 * come back as returned exceptions, so a test can read their message and the DialogResult stored
 * in Data. All three classes share one xUnit collection, so none of them runs in parallel with
 * another: open forms and Console.Out are process-wide.
 */
namespace PelsaVan.Tests.TestFramework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using PelsaVan.Reflection;
    using Xunit;
    using Assert = Xunit.Assert;

    /// <summary> Answers the modal dialogs that open while a body runs, in turn, and notes their captions. </summary>
    static class Dialogs
    {
        /// <summary> Tests that open dialogs or redirect the console run one at a time: both are shared by all threads. </summary>
        public const string Collection = "Windows Forms dialogs";

        /// <summary>
        /// Returns the exception the body threw, or null if it finished. The n-th dialog gets
        /// answers[n-1], and once the answers run out the last one repeats. With Retry, Abort the
        /// third dialog gets index Min(3, 2) - 1 = 1, which is Abort.
        /// </summary>
        public static Exception Answer(List<string> captions, Action body, params DialogResult[] answers)
        {
            // HashSet.Add is false for a form already seen, so the Where keeps a form that stays
            // open over several ticks from being answered again.
            var answered = new HashSet<Form>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToArray snapshots OpenForms first, because setting DialogResult closes the
                    // modal form and changes the collection during the loop.
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && answered.Add(f)).ToArray())
                    {
                        captions.Add(form.Text);
                        // The caption was just added, so captions.Count is already this dialog's
                        // 1-based number.
                        form.DialogResult = answers[Math.Min(captions.Count, answers.Length) - 1];
                    }
                };
                timer.Start();
                // The exception is returned instead of rethrown, and the using block still
                // disposes the timer.
                try { body(); }
                catch (Exception ex) { return ex; }
            }
            return null;
        }
    }

    [Collection(Dialogs.Collection)]
    public class AssertTests
    {
        [Fact]
        public void FailedCheckShowsDialogAndAbortThrows()
        {
            var captions = new List<string>();
            // Abort ends the failed check with an exception whose Data holds the chosen
            // DialogResult under TestResultKey.
            var ex = Dialogs.Answer(captions, () => PelsaVan.Assert.Equals(1, 2), DialogResult.Abort);
            Assert.Equal(new[] { "Assertion Error" }, captions);
            Assert.Equal("TraceAssertionException", ex.GetType().Name);
            Assert.Contains("is different from", ex.Message);
            Assert.Equal(DialogResult.Abort, ex.Data[TestSuiteInvoker.TestResultKey]);

            captions.Clear();
            // No answers are given, so this only holds because passing checks open no dialog.
            // EqualsValue passes even though 0.1 + 0.2 is not exactly 0.3 in binary floating
            // point.
            Assert.Null(Dialogs.Answer(captions, () => { PelsaVan.Assert.True(1 < 2); PelsaVan.Assert.EqualsValue(0.1 + 0.2, 0.3); PelsaVan.Assert.NotNull("x"); }));
            Assert.Empty(captions);

            // elements of a class without a comparison interface are compared, not sorted
            var a = new object(); var b = new object();
            Assert.Null(Dialogs.Answer(captions, () => PelsaVan.Assert.ValuesEquals(new[] { a, b }, new[] { b, a, a })));
            Assert.Empty(captions);
        }

        [Fact]
        public void IgnoreContinuesAndRetryThrows()
        {
            var captions = new List<string>();
            // Ignore lets the body return normally. The caption list is shared with the next call,
            // which is why the count reaches 2.
            Assert.Null(Dialogs.Answer(captions, () => PelsaVan.Assert.True(false, "first"), DialogResult.Ignore));
            // OrderEquals fails for the same elements in another order, and Retry is what ends up
            // in Data.
            var ex = Dialogs.Answer(captions, () => PelsaVan.Assert.OrderEquals(new[] { 1, 2 }, new[] { 2, 1 }), DialogResult.Retry);
            Assert.Equal(DialogResult.Retry, ex.Data[TestSuiteInvoker.TestResultKey]);
            Assert.Equal(2, captions.Count);
        }

        [Fact]
        public void ThrowExceptionFailsWhenNothingIsThrown()
        {
            // S16: the fault raised inside the try was swallowed by its own catch
            var captions = new List<string>();
            // The ?. makes Contains fail plainly instead of throwing NullReferenceException if no
            // exception escapes.
            var ex = Dialogs.Answer(captions, () => PelsaVan.Assert.ThrowException(() => { }), DialogResult.Abort);
            Assert.Contains("did NOT throw any exception", ex?.Message);
            // A matching exception type passes without a dialog, so only the caption from the
            // previous call remains.
            Assert.Null(Dialogs.Answer(captions, () => PelsaVan.Assert.ThrowException(() => throw new InvalidOperationException(), typeof(InvalidOperationException))));
            Assert.Single(captions);
        }

        [Fact]
        public void NullWithNotNullNamesTheRightFault()
        {
            // S17
            var captions = new List<string>();
            // With notNull: true the check demands a non-null value, so null fails and the message
            // names the type.
            var ex = Dialogs.Answer(captions, () => PelsaVan.Assert.Null<string>(null, notNull: true), DialogResult.Abort);
            Assert.Contains("System.String is null !", ex.Message);
        }
    }

    [Collection(Dialogs.Collection)]
    public class TestSuiteInvokerTests
    {
        public static class Passing
        {
            /// <summary>
            /// This static list is shared by every test in the class, so each test clears it before
            /// use.
            /// </summary>
            public static List<string> Calls = new List<string>();

            /// <summary>
            /// With a count of 4 the invoker passes n = 0..3, and for each n it passes b = true,
            /// then false. A count of 17 reaches n = 16, which fails the check.
            /// </summary>
            [Test]
            public static void Grid(int n, bool b)
            {
                Calls.Add(n + ":" + b);
                PelsaVan.Assert.True(n < 16);
            }

            /// <summary>
            /// The test expects this method to be discovered alongside [Test] methods and, in this
            /// run, to be called after Grid.
            /// </summary>
            [PriorTest]
            public static void NoArguments() { Calls.Add("none"); }

            /// <summary>
            /// Without an attribute the method must not be discovered.
            /// </summary>
            public static void NotATest() { Calls.Add("not a test"); }
        }

        public static class Failing
        {
            [CuiTest]
            public static void Fails(int n)
            {
                // Only n == 2 throws, so the failure is raised partway through the grid.
                if (n == 2) throw new InvalidOperationException("n is " + n);
            }
        }

        public static class Only32
        {
            /// <summary>
            /// The test expects this method to be added only in a 32-bit process.
            /// </summary>
            [Test, OnlyIn32Bit]
            public static void Narrow() { }
        }

        [Fact]
        public void FindsTestMethodsAndRunsTheirParameterGrids()
        {
            Passing.Calls.Clear();
            var invoker = new TestSuiteInvoker();
            invoker.AddClass(typeof(Passing));
            // Sorted before comparing, because the order in which methods are discovered is not
            // asserted.
            Assert.Equal(new[] { "Grid", "NoArguments" }, invoker.Methods.Select(m => m.Name).OrderBy(n => n));
            Assert.Null(invoker.InvokeAll(4));
            Assert.Equal(new[] { "0:True", "0:False", "1:True", "1:False", "2:True", "2:False", "3:True", "3:False", "none" }, Passing.Calls);

            invoker.AddClass(typeof(Failing));
            // Only methods carrying CuiTestAttribute run. GetBase follows InnerException down to
            // the exception the method threw.
            var ex = invoker.Invoke<CuiTestAttribute>(4);
            Assert.Equal("n is 2", TypeInference.GetBase(ex, e => e.InnerException).Message);
        }

        [Fact]
        public void AssemblyScanAndNamedInvoke()
        {
            var invoker = new TestSuiteInvoker();
            // The type stands for its assembly, so the scan also picks up the other nested
            // classes.
            invoker.AddAssembly(typeof(Passing));
            var names = invoker.Methods.Select(m => m.Name).ToArray();
            Assert.Contains("Fails", names);
            Assert.DoesNotContain("NotATest", names);
            // S15: [OnlyIn32Bit] tests were added in 64-bit processes too
            Assert.Equal(!Environment.Is64BitProcess, names.Contains("Narrow"));
            // Invoke by name returns true when a method of that name is found, and false for an
            // unknown name.
            Assert.True(invoker.Invoke(typeof(Passing).GetMethod("NoArguments").GetMethodName()));
            Assert.False(invoker.Invoke("No.Such"));
        }

        [Fact]
        public void FailedTestIsRerunOnRetryAndReturnedOtherwise()
        {
            var captions = new List<string>();
            Exception result = null;
            // With count 17, Grid fails at n = 16. Retry reruns it and it fails again, then Abort
            // stops it. The failure is returned rather than thrown, which is why Answer yields
            // null.
            Assert.Null(Dialogs.Answer(captions, () => result = TestSuiteInvoker.Invoke(typeof(Passing).GetMethod("Grid"), 17), DialogResult.Retry, DialogResult.Abort));
            Assert.Equal(DialogResult.Abort, result.Data[TestSuiteInvoker.TestResultKey]);
            Assert.Equal(new[] { "Assertion Error", "Assertion Error" }, captions);

            // S19: Retry in the dialog of a test's exception escaped Invoke instead of running the test again
            captions.Clear();
            // Retry reruns Fails, which throws again at n = 2, and Ignore then ends the run. The
            // returned exception wraps the original as InnerException.
            Assert.Null(Dialogs.Answer(captions, () => result = TestSuiteInvoker.Invoke(typeof(Failing).GetMethod("Fails"), 4, true), DialogResult.Retry, DialogResult.Ignore));
            Assert.Equal(new[] { "Exception Error", "Exception Error" }, captions);
            Assert.IsType<InvalidOperationException>(result.InnerException);
        }
    }

    [Collection(Dialogs.Collection)]
    public class MethodTimerTests
    {
        [Fact]
        public void TimesTheMethodCheckCountTimes()
        {
            // CheckCount and Console.Out are static, so both are saved here and restored in
            // finally, even if an assertion fails.
            var saved = MethodTimer.CheckCount;
            var output = Console.Out;
            var text = new System.IO.StringWriter();
            try
            {
                Console.SetOut(text);
                MethodTimer.CheckCount = 4;
                int calls = 0;
                var answers = new List<int>();
                // The invoked callback receives each call's answer, so four calls produce 1 to 4.
                MethodTimer.Invoke<int>("count", () => ++calls, 1000, invoked: (span, ans) => answers.Add(ans));
                Assert.Equal(new[] { 1, 2, 3, 4 }, answers);
                // Exactly one line of the output may be the summary.
                var line = Assert.Single(text.ToString().Split('\n'), l => l.StartsWith("PAST = "));
                // The line holds seconds, ticks, a rate with an optional K or M prefix, and the
                // name. The \r? is needed because splitting on \n alone leaves the carriage return
                // on the line.
                Assert.Matches(@"^PAST = .* \[s\] / .* \[tick\] / .* \[[KM]?Hz\] : count\r?$", line);
            }
            finally
            {
                Console.SetOut(output);
                MethodTimer.CheckCount = saved;
            }
        }
    }
}
