/*
 * Micro-benchmark helper that runs a delegate several times with a Stopwatch and keeps the fastest
 * run. It times an empty baseline loop the same way and subtracts that, then writes per-iteration
 * seconds, ticks and a frequency to the console before the label. The caller's delegate is
 * expected to perform loopCount iterations by itself, since every figure is divided by loopCount.
 * The repeat count is a static field shared by all calls in the process.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace PelsaVan.Reflection
{
    public static class MethodTimer
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)
        {
            return Object.Equals(objA, objB);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB)
        {
            return Object.ReferenceEquals(objA, objB);
        }

        /// <summary>
        /// Number of timed runs for each measurement. Because it is static, changing CheckCount
        /// affects every later Invoke in the process.
        /// </summary>
        static int __check_count = 16;

        public static int CheckCount
        {
            set { __check_count = value.LimitMin(1); }
            get { return __check_count; }
        }


        private static void CheckAction(
                    Stopwatch stopWatch, 
                    Action method, 
                    Action setting, 
                    Action<TimeSpan> invoked, 
            out double second, 
            out double tick)
        {
            // Starting at positive infinity lets the first run's time become the minimum. Taking
            // the best of several runs reduces noise from scheduling and warm-up.
            second = double.PositiveInfinity;
            tick   = double.PositiveInfinity;

            for (int cnt = 0; cnt < __check_count; cnt++)
            {
                // setting runs before the stopwatch starts, so per-run preparation such as
                // rebuilding input is not counted in the time.
                if (setting != null) setting();

                stopWatch.Reset();
                stopWatch.Start();
                method();
                stopWatch.Stop();

                second = Math.Min(second, stopWatch.Elapsed.TotalSeconds);
                // ElapsedTicks counts raw Stopwatch timer ticks, whose length depends on
                // Stopwatch.Frequency, so they are not the same unit as TimeSpan ticks.
                tick   = Math.Min(tick, stopWatch.ElapsedTicks);

                if (invoked != null) invoked(stopWatch.Elapsed);
            }
        }

        private static void WriteTick(
            double second, double tick, 
            Stopwatch stopWatch, 
            Action loopMethod, long loopCount)
        {
            double loop_second, loop_tick;
            CheckAction(stopWatch, loopMethod, null, null, out loop_second, out loop_tick);
            // Removes the baseline loop's overhead before division. Example: best method run 0.002
            // s, best baseline 0.0005 s, loopCount 1000 gives 1.5E-006 s per iteration.
            WriteTick(second - loop_second, tick - loop_tick, loopCount);
        }

        private static void WriteTick(double second, double tick, double loopCount)
        {
            Console.Write("PAST = ");
            Console.Write((second/loopCount).ToString("E3"));
            Console.Write(" [s]");
            Console.Write(" / ");
            Console.Write((tick/loopCount).ToString("F3"));
            Console.Write(" [tick]");

            Console.Write(" / ");

            // Frequency in iterations per second, scaled by 1000 at most twice. Example: loopCount
            // 1000 over 0.0015 s gives 666666.7 Hz, which prints as 666.667 KHz.
            double ans = loopCount / second;
            string unit = " [Hz]";
            if (ans > 1000)
            {
                ans /= 1000;
                unit = " [KHz]";
            }
            if (ans > 1000)
            {
                ans /= 1000;
                unit = " [MHz]";
            }
            string str = ans.ToString("N3");
            Console.Write(' '.Repeat(8 - str.Length) + str);
            Console.Write(unit);

            Console.Write(" : ");
        }


        public static void Invoke(string text, Action method, long loopCount = 1, Action loopMethod = null, Action setting = null, Action<TimeSpan> invoked = null)
        {
            Checker.ArgumentNotNull(method);
            text = text ?? method.Method.Name;

            Stopwatch stopWatch = new Stopwatch();

            double second, tick;
            CheckAction(stopWatch, 
                    method, setting, invoked, 
                out second, out tick);

            // The default baseline is an empty counting loop of loopCount iterations, matching the
            // loop a measured method is expected to contain.
            loopMethod = loopMethod ?? (() => { for (int i = 0; i < loopCount; i++) ; });

            WriteTick(second, tick, stopWatch, loopMethod, loopCount);
            Console.WriteLine(text);
        }


        public static void Invoke<T>(string text, Func<T> method, long loopCount = 1, Func<T> loopMethod = null, Action setting = null, Action<TimeSpan, T> invoked = null)
        {
            Checker.ArgumentNotNull(method);
            text = text ?? method.Method.Name;

            Stopwatch stopWatch = new Stopwatch();
            T answer = default(T);

            // A no-op default lets the wrapper lambda below call invoked without a null check. The
            // wrapper passes each run's elapsed time together with that run's result, which is
            // captured in answer.
            invoked = invoked ?? ((span, ans) => { });

            double second, tick;
            CheckAction(stopWatch, 
                    () => answer = method(), setting, 
                           (span => invoked(span, answer)), 
                out second, out tick);

            Func<T> inner_loop = loopMethod ?? (() => { for (int i = 0; i < loopCount; i++) ; return default(T); });

            WriteTick(second, tick, stopWatch, () => inner_loop(), loopCount);
            Console.WriteLine(text);
        }
    }
}
