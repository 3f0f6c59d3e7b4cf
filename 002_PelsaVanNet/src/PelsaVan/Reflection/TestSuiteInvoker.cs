/*
 * Collects public static non-abstract methods marked with ForTestSuiteAttribute, from assemblies
 * or single classes, into a dictionary keyed by a unique method name. Running a test sets
 * Assert.DebugEntry and then calls the method through reflection. For a method with parameters, it
 * calls the method once for each combination of generated int-like and bool values. An assertion
 * failure arrives wrapped in the reflection exception; when its DialogResult is Retry, the test is
 * rerun from the start. Otherwise the failure is printed and returned, and batch runs stop at the
 * first failing test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;



namespace PelsaVan.Reflection
{
    /// <summary>
    ///  _公開された静的メソッドのうち、[ForTestSuiteAttribute] が付いたものを呼び出すことのできるクラス。 __
    /// </summary>
    [Serializable]
    public class TestSuiteInvoker : ComponentModel.PelsaVanCore.NonElement
    {
        /// <summary>
        /// Same key that TraceAssertionException uses when it stores its DialogResult in
        /// Exception.Data.
        /// </summary>
        public const string TestResultKey = "TestResult";



        readonly Dictionary<string, MethodInfo> _test_methods;



        /// <summary>
        /// Parameter value count used only by Invoke(string). The setter raises anything below 1 to
        /// 1, so 0 becomes 1.
        /// </summary>
        int  _loop_length = 16;
        public TestSuiteInvoker(
            IEqualityComparer<string> comparer = null, 
            CompilerOptions           addAssemblies = CompilerOptions.None)
        {



            // The comparer decides which names count as duplicates in AddMethod, for example a
            // case-insensitive comparer.
            if (comparer == null)
            {
                _test_methods = new Dictionary<string, MethodInfo>();
            }
            else
            {
                _test_methods = new Dictionary<string, MethodInfo>(comparer);
            }
            
            
            foreach (var assembly in addAssemblies.GetAssemblies())
            {
                AddAssembly(assembly);
            }
        }



        public IEnumerable<MethodInfo> Methods
        {
            get { return _test_methods.Values; }
        }

        public int ParameterLoopLength
        {
            get { return _loop_length; }
            set { _loop_length = Math.Max(value, 1); }
        }

        public void AddAssembly(Type sampleClassType)
        {
            Checker.NotNull(sampleClassType);
            AddAssembly(Assembly.GetAssembly(sampleClassType));
        }

        public void AddAssembly(Assembly assmbly)
        {
            Checker.NotNull(assmbly);
            foreach (var type in assmbly.GetExportedTypes())
            {
                // Skips interfaces and types that are not visible outside the assembly, such as
                // public types nested in non-public ones.
                if (!type.IsInterface && type.IsVisible)
                {
                    AddClass(type);
                }
            }
        }
        
        public void AddClass(Type classType)
        {
            Checker.NotNull(classType);

            foreach (var method in classType.GetMethods())
            {
                if (method.IsStatic && method.IsPublic && !method.IsAbstract)
                {
                    var attrs = method.GetCustomAttributes(false);
                    
                    // Attributes are read with inherit false, so only attributes declared directly
                    // on the method count. Methods marked OnlyIn32Bit are skipped when the process
                    // runs as 64-bit.
                    if (attrs.Any(a =>  a is ForTestSuiteAttribute) &&
                                       !(attrs.Any(a => a is OnlyIn32BitAttribute) && Environment.Is64BitProcess))
                    {
                        // A method that fails AddMethod's argument checks is reported on the
                        // console and skipped, so one bad method does not stop the scan.
                        try
                        {
                            AddMethod(method);
                        }
                        catch (ArgumentException ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
            }
        }

        public bool AddMethod(MethodInfo method)
        {
            Checker.NotNull(method);
            Checker.ArgumentTrue(method.IsStatic);
            Checker.ArgumentTrue(method.IsPublic);
            Checker.ArgumentTrue(!method.IsAbstract);

            string name = method.GetMethodName();

            var dict = method
                .GetCustomAttributes(false)
                .Any(a => a.GetType().Inherits(typeof(ForTestSuiteAttribute))) ? 
                    _test_methods : 
                        _test_methods;

            // The first suffix tried is "2". Example: "Foo" is held by method A and "Foo2" by B,
            // so adding C stores it as "Foo3". Adding A again finds it under "Foo" and returns
            // false without storing it twice.
            int counter = 1;
            string append = "";
            while (dict.Keys.Contains(name + append))
            {
                if (dict[name + append] == method) return false;
                append = (++counter).ToString();
            }

            dict[name + append] = method;
            Console.Write("Add Method ");
            Console.WriteLine(name);

            return true;
        }

        public Exception InvokeAll(int loopLength = 16, bool assertException = false)
        {
            // Returns the first failure's exception and skips the remaining tests. Returns null
            // only when every test passed.
            foreach (var test in _test_methods.Values)
            {
                Exception ex = Invoke(test, loopLength, assertException);
                if (ex != null) return ex;
            }
            return null;
        }
        
        public Exception Invoke<TAttribute>(int loopLength = 16, bool assertException = false)
            where TAttribute : ForTestSuiteAttribute
        {
            foreach (var test in _test_methods.Values)
            {
                var attrs = test.GetCustomAttributes(false);

                if (attrs.Any(a => a is TAttribute))
                {
                    Exception ex = Invoke(test, loopLength, assertException);
                    if (ex != null) return ex;
                }
            }
            return null;
        }

        public bool Invoke(string methodName)
        {
            Checker.NotNull(methodName);
            // Unknown names return false instead of throwing. A failing test's exception is
            // rethrown here rather than returned.
            if (!_test_methods.Keys.Contains(methodName)) return false;

            Exception ex = Invoke(_test_methods[methodName], _loop_length);
            if (ex != null) throw ex;

            return true;
        }

        public static Exception Invoke(MethodInfo method, int loopLength = 16, bool assertException = false)
        {
            Checker.NotNull(method);
            Checker.ArgumentTrue(method.IsStatic);
            Checker.ArgumentTrue(method.IsPublic);
            Checker.ArgumentTrue(!method.IsAbstract);

            {
                Console.WriteLine();
                Console.WriteLine("#BEGIN " + method.GetMethodName());

                var paramArray = method.GetParameters();

                // The previous DebugEntry is saved so the finally block can restore it, which
                // keeps nested or later runs from seeing this method as the current entry.
                var previousDebugEntry = Assert.DebugEntry;
                Assert.DebugEntry = method;

                try
                {
                    while (true)
                    {
                        // Reset on each attempt, so a retried run starts its assertion count from
                        // zero.
                        Assert.CheckCount = 0;
                        try
                        {
                            if (paramArray.Length == 0)
                            {
                                method.Invoke(null, null);
                            }
                            else
                            {
                                InvokeTest(method, 0, new object[paramArray.Length], paramArray, loopLength);
                            }
                            return null;
                        }
                        catch (Exception ex)
                        {
                            // MethodInfo.Invoke wraps exceptions from the called method in
                            // TargetInvocationException, so the assertion exception is found in
                            // InnerException. A Retry result reruns the whole test, including all
                            // parameter combinations.
                            var assertEx = ex.InnerException as TraceAssertionException;
                            if (assertEx != null)
                            {
                                ex = assertEx;
                                if (assertEx.Result == DialogResult.Retry) continue;
                            }
                            Console.Error.WriteLine("# Test Error #");
                            ex.Inform();
                            Console.Error.WriteLine("# ---- ----- #");
                            if (assertEx == null)
                            {
                                if (assertException)
                                {
                                    // Only failures that are not assertions are passed to
                                    // Assert.Fault. A TraceAssertionException with Retry reruns
                                    // the test, other exceptions from that call leave this method,
                                    // and a normal return falls through to returning ex.
                                    try { Assert.Fault(ex); } catch (TraceAssertionException retry) when (retry.Result == DialogResult.Retry) { continue; }
                                }
                            }

                            return ex;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit path, including the returns inside the loop, so each
                    // #BEGIN line is matched by an #END line.
                    Assert.DebugEntry = previousDebugEntry;
                    Console.WriteLine("#END   " + method.GetMethodName());
                }
            }
        }

        static void InvokeTest(MethodInfo method, int paramLevel, object[] paramArray, ParameterInfo[] paramsInfo, int loopLength)
        {
            if (paramLevel >= paramArray.Length)
            {
                method.Invoke(null, paramArray);
                return;
            }
            
            IEnumerable loop = TypeInference.Cash<object>(null).Repeat(1);

            // Each parameter level multiplies the number of calls. Example: Test(int a, bool b)
            // with loopLength 16 gives a = 0..15 combined with b = true then false, so 32 calls.
            // Other parameter types use the default sequence assigned above.
            if (IsIncrementValue(paramsInfo[paramLevel].ParameterType))
            {
                loop = Enumerable.Range(0, loopLength);
            }
            else if (paramsInfo[paramLevel].ParameterType == typeof(bool))
            {
                loop = Enumerable.Range(0, 2).Select(i => i == 0);
            }
            
            foreach (var param in loop)
            {
                // One shared array is overwritten level by level. Once every slot is filled, the
                // deepest call invokes the method with the current combination.
                paramArray[paramLevel] = param;
                InvokeTest(method, paramLevel + 1, paramArray, paramsInfo, loopLength);
            }
        }

        static bool IsIncrementValue(Type type)
        {
            bool ret = type == typeof(double) ||
                       type == typeof(float)  ||
                       type == typeof(long)   ||
                       type == typeof(int);
            return ret;
        }

        /// <summary>
        /// Endless seeded sequence, so callers must limit it, for example with Take. Random.Next
        /// treats max as exclusive, and the same seed yields the same values on each call.
        /// </summary>
        public static IEnumerable<int> Rand(int max, int min = 0, int seed = 0)
        {
            System.Random rand = new System.Random(seed);
            while (true)
            {
                yield return rand.Next(min, max);
            }
        }

        public static IEnumerable<double> RandDouble(int seed = 0)
        {
            System.Random rand = new System.Random(seed);
            while (true)
            {
                yield return rand.NextDouble();
            }
        }

        public override string ToString()
        {
            // The count is followed directly by the text with no space, for example
            // "3TestMethods".
            return _test_methods.Count + "TestMethods";
        }
    }
}
