/*
 * Tests the PelsaVan reflection and diagnostics helpers. These cover C#-style type and member
 * names, retargeting generic arguments with ChangeGenerics, ChangeDeclaringGenerics and
 * ChangeType, cast and variance checks, assembly information and CompilerParameters setup,
 * stack-frame reporting, member lookup from lambdas, the TypeInference shorthands, and the Checker
 * guards. Every test stands alone apart from the shared First property. Two nested helpers are
 * used: SourceFrame feeds ToInformationLines a frame with a known source position, and Node gives
 * GetBase a chain of IComposite objects.
 */
namespace PelsaVan.Tests
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using PelsaVan.ComponentModel;
    using PelsaVan.Reflection;
    using Xunit;
    using Assert = Xunit.Assert;

    public class ReflectionTests
    {
        // R1
        [Fact]
        public void TypeAndMemberNamesAreWrittenAsCSharp()
        {
            // Names use C# keywords and generic brackets with no space after commas, nullable
            // types get "?", and multi-dimensional arrays show their rank as commas.
            Assert.Equal("Dictionary<string,List<int>>", typeof(Dictionary<string, List<int>>).ToTypeString());
            Assert.Equal("int?", typeof(int?).ToTypeString());
            Assert.Equal("int[,]", typeof(int[,]).ToTypeString());
            // WithNamespace qualifies the generic type, but keyword arguments such as int stay
            // short.
            Assert.Equal("System.Collections.Generic.List<int>", typeof(List<int>).ToTypeString(TypeStringFormats.WithNamespace));
            // The definition string reads as accessibility, member kind, return type, declaring
            // type, name and named parameters.
            Assert.Equal("public method string string.Substring(int startIndex)", typeof(string).GetMethod("Substring", new[] { typeof(int) }).GetDifinition());
            Assert.True(typeof(Math).IsStatic());
        }

        // R2
        [Fact]
        public void GenericArgumentsOfTypesAndMembersAreRetargeted()
        {
            Assert.Equal(typeof(List<string>), typeof(List<int>).ChangeGenerics(typeof(string)));
            // Nullable<T> requires a value type, so replacing its argument with string yields null
            // instead of throwing.
            Assert.Null(typeof(Nullable<>).ChangeGenerics(typeof(string)));
            // The property is looked up again on the retargeted declaring type.
            Assert.Equal(typeof(List<string>), typeof(List<int>).GetProperty("Count").ChangeDeclaringGenerics(typeof(string)).DeclaringType);
            // The generic definition Empty<T> is closed over int and invoked, so it must produce a
            // real empty sequence.
            Assert.Empty((IEnumerable<int>)typeof(Enumerable).GetMethod("Empty").ChangeGenerics(typeof(int)).Invoke(null, null));
            // With declaring type and return type left null, the index type string alone decides
            // the new List argument.
            Assert.Equal(typeof(List<string>).GetMethod("Add"), typeof(List<int>).GetMethod("Add").ChangeType(null, null, typeof(string)));
        }

        /// <summary>
        /// The one-parameter overload of Enumerable.First, kept as its open generic definition;
        /// Single throws if the overload count ever differs from one.
        /// </summary>
        static MethodInfo First { get; } = typeof(Enumerable).GetMethods().Single(m => m.Name == "First" && m.GetParameters().Length == 1);

        [Fact]
        public void ChangeTypeBindsTheGenericArgumentsThatTheGivenTypesDemand()
        {
            // a given declaring type, return type or index type; no return type given (null) keeps it
            Assert.Equal(typeof(List<string>).GetMethod("Add"), typeof(List<int>).GetMethod("Add").ChangeType(typeof(List<string>), null, null));
            // For List.Item the return type string binds T; for KeyValuePair.Key the return type
            // double binds the key argument and leaves the value argument.
            Assert.Equal(typeof(List<string>).GetProperty("Item"), typeof(List<int>).GetProperty("Item").ChangeType(null, typeof(string), null));
            Assert.Equal(typeof(KeyValuePair<double, string>).GetProperty("Key"), typeof(KeyValuePair<int, string>).GetProperty("Key").ChangeType(null, typeof(double)));
            // a generic method already constructed, and one inside a generic type
            Assert.Equal(First.MakeGenericMethod(typeof(string)), First.MakeGenericMethod(typeof(int)).ChangeType(null, typeof(string), null));
            // ConvertAll<TOutput> returns List<TOutput>, so a return type of List<double> rebinds
            // TOutput to double on the same List<int>.
            Assert.Equal(typeof(List<int>).GetMethod("ConvertAll").MakeGenericMethod(typeof(double)),
                typeof(List<int>).GetMethod("ConvertAll").MakeGenericMethod(typeof(string)).ChangeType(null, typeof(List<double>), null));
            // an argument found in an implemented interface; a parameter left null keeps its argument
            var select = typeof(Enumerable).GetMethods().First(m => m.Name == "Select" && m.GetParameters()[1].ParameterType.GetGenericArguments().Length == 2);
            // double[] implements IEnumerable<double>, which binds TSource to double, and
            // Func<double, string> binds TResult to string.
            Assert.Equal(select.MakeGenericMethod(typeof(double), typeof(string)),
                select.MakeGenericMethod(typeof(int), typeof(int)).ChangeType(null, null, typeof(double[]), typeof(Func<double, string>)));
            // Only the key parameter is given, so the value argument int is kept.
            Assert.Equal(typeof(Dictionary<string, int>).GetMethod("Add"), typeof(Dictionary<int, int>).GetMethod("Add").ChangeType(null, null, typeof(string), null));
            // string[] reaches IEnumerable<string>, so T becomes string for the constructor.
            Assert.Equal(typeof(List<string>).GetConstructor(new[] { typeof(IEnumerable<string>) }),
                typeof(List<int>).GetConstructor(new[] { typeof(IEnumerable<int>) }).ChangeType(null, typeof(string[])));
        }

        [Fact]
        public void ChangeTypeAcceptsArgumentsThatConvertToTheParameters()
        {
            var compare = typeof(Comparer<int>).GetMethod("Compare");
            // Either order works: a string argument converts to object, so both calls settle on
            // Comparer<object>.
            Assert.Equal(typeof(Comparer<object>).GetMethod("Compare"), compare.ChangeType(null, null, typeof(string), typeof(object)));
            Assert.Equal(typeof(Comparer<object>).GetMethod("Compare"), compare.ChangeType(null, null, typeof(object), typeof(string)));
            var abs = typeof(Math).GetMethod("Abs", new[] { typeof(int) });
            // short widens implicitly to int, so Abs(int) is kept as is. long does not narrow to
            // int, so the result is null.
            Assert.Equal(abs, abs.ChangeType(null, null, typeof(short)));
            Assert.Null(abs.ChangeType(null, null, typeof(long)));
            // A requested return type of object accepts string, and List<string> binds TSource to
            // string.
            Assert.Equal(First.MakeGenericMethod(typeof(string)), First.MakeGenericMethod(typeof(int)).ChangeType(null, typeof(object), typeof(List<string>)));
        }

        [Fact]
        public void ChangeDeclaringGenericsKeepsTheSameConstructor()
        {
            // The constructor taking IEnumerable<T> is matched on the retargeted type rather than
            // another overload.
            Assert.Equal(typeof(List<string>).GetConstructor(new[] { typeof(IEnumerable<string>) }),
                typeof(List<int>).GetConstructor(new[] { typeof(IEnumerable<int>) }).ChangeDeclaringGenerics(typeof(string)));
        }

        // R3
        [Fact]
        public void TypeRelationsSubclassesAndInstances()
        {
            // The nearest shared base of the two argument exceptions is ArgumentException.
            Assert.Equal(typeof(ArgumentException), new[] { typeof(ArgumentNullException), typeof(ArgumentOutOfRangeException) }.GetCommonBaseType());
            Assert.True(typeof(List<int>).Inherits(typeof(IEnumerable<int>)));
            // The boolean argument decides whether int to long passes; the test pins true as
            // passing and false as failing.
            Assert.True(typeof(int).IsDownCastableTo(typeof(long), true));
            Assert.False(typeof(int).IsDownCastableTo(typeof(long), false));
            // int has an explicit conversion to double, but DateTime has none to decimal.
            Assert.Contains(typeof(double), typeof(int).GetExplicitTypes());
            Assert.DoesNotContain(typeof(decimal), typeof(DateTime).GetExplicitTypes());
            // Subclass search walks types and keeps those accepted by the predicate, here the
            // System.IO namespace.
            Assert.Contains(typeof(FileNotFoundException), typeof(Exception).GetSubclasses(t => t.Namespace == "System.IO"));
            // Asking for an instance of an interface yields an object that implements it.
            Assert.IsAssignableFrom<IList>(typeof(IList).CreateInstance());
        }

        [Fact]
        public void DownCastFollowsTheVarianceOfGenericInterfacesAndDelegates()
        {
            // Covariant IEnumerable<out T> allows string to object only, and contravariant
            // Action<in T> allows only the reverse. A class reaches a variant interface through
            // the interfaces it implements.
            Assert.True(typeof(IEnumerable<string>).IsDownCastableTo(typeof(IEnumerable<object>)));
            Assert.False(typeof(IEnumerable<object>).IsDownCastableTo(typeof(IEnumerable<string>)));
            Assert.True(typeof(Action<object>).IsDownCastableTo(typeof(Action<string>)));
            Assert.False(typeof(Action<string>).IsDownCastableTo(typeof(Action<object>)));
            Assert.True(typeof(List<string>).IsDownCastableTo(typeof(IEnumerable<object>)));
        }

        [Fact]
        public void ArrayTypesOfAnyAssembly()
        {
            Assert.Equal(typeof(Uri[]), typeof(Uri).ToArray());
            Assert.Equal(typeof(int[]), typeof(int).ToArray());
            // The optional rank argument builds a multi-dimensional array type: rank 2 gives
            // int[,].
            Assert.Equal(typeof(int[,]), typeof(int).ToArray(2));
        }

        // R4
        [Fact]
        public void AssemblyInformationAndCompilerSetUp()
        {
            // The library assembly is found through the Checker type it contains.
            var library = typeof(Checker).Assembly;
            Assert.Contains("System.Collections.Generic", typeof(object).Assembly.GetNamespaces());
            Assert.Equal("PelsaVan", library.GetProductName());
            Assert.Equal("", library.GetProductTrademark());
            var writer = new StringWriter();
            // The Process format writes exactly one non-empty line, and that line starts with
            // "PROC:".
            writer.WriteInformation(library, AssemblyInfoFormats.Process);
            Assert.StartsWith("PROC:", writer.ToString());
            Assert.Single(writer.ToString().Split(new[] { writer.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            var parameters = new CompilerParameters();
            // CompoundSimple turns on in-memory output and warning level 4, and adds a reference
            // to mscorlib.dll.
            parameters.SetOptions(CompilerOptions.CompoundSimple);
            Assert.True(parameters.GenerateInMemory);
            Assert.Equal(4, parameters.WarningLevel);
            Assert.Contains(parameters.ReferencedAssemblies.Cast<string>(), path => Path.GetFileName(path) == "mscorlib.dll");
        }

        [Fact]
        public void CompilerFlagsAreIndependent()
        {
            var simple = new CompilerParameters();
            simple.SetOptions(CompilerOptions.CompoundSimple);
            // Each CompilerOptions flag sets only its own property: CompoundSimple leaves debug
            // information off, and IncludeDebugInformation sets nothing else.
            Assert.False(simple.IncludeDebugInformation);
            var debug = new CompilerParameters();
            debug.SetOptions(CompilerOptions.IncludeDebugInformation);
            Assert.Equal(new[] { true, false, false }, new[] { debug.IncludeDebugInformation, debug.GenerateExecutable, debug.GenerateInMemory });
        }

        // R5
        [Fact]
        public void StackAndCallingMethodDiagnostics()
        {
            // Depth 0 names the method that makes the call, not the helper itself.
            Assert.Equal(nameof(StackAndCallingMethodDiagnostics), ModuleInfo.CallingMethod(0).Name);
            var frames = ModuleInfo.GetStackFrames(0);
            Assert.Equal(nameof(StackAndCallingMethodDiagnostics), frames[0].GetMethod().Name);
            // Each information line starts with the frame index and the method's definition
            // string.
            Assert.Contains("0: public method void ReflectionTests.StackAndCallingMethodDiagnostics()", frames.Take(1).ToInformationLines());
        }

        /// <summary>
        /// A stack frame with a fixed method and line number. Its file name defaults, through
        /// CallerFilePath, to the path of the source file that constructs it, so the test can read
        /// its own source.
        /// </summary>
        sealed class SourceFrame : StackFrame
        {
            readonly MethodBase _method;
            readonly int _line;
            readonly string _file;

            public SourceFrame(MethodBase method, int line, [CallerFilePath] string file = null)
            {
                _method = method;
                _line = line;
                _file = file;
            }

            public override MethodBase GetMethod() => _method;
            public override int GetFileLineNumber() => _line;
            public override string GetFileName() => _file;
        }

        /// <summary>
        /// Returns the line number of its caller, through CallerLineNumber.
        /// </summary>
        static int Line([CallerLineNumber] int line = 0) => line;

        [Fact]
        public void InformationLinesQuoteTheWholeStatementOfEachFrame()
        {
            // This statement deliberately spans two lines; the report must quote both of them, not
            // just the line the frame points at.
            var line = Line(); var text = string.Concat("a",
                "b");
            var method = MethodBase.GetCurrentMethod();
            var source = File.ReadAllLines(new SourceFrame(method, line).GetFileName());
            // The null frame contributes no output, so the expected lines come from the single
            // SourceFrame. They are a blank line, the header, the bare file name, then each source
            // line prefixed by its number and ">".
            var lines = new StackFrame[] { new SourceFrame(method, line), null }.ToInformationLines().ToArray();
            Assert.Equal(new[]
            {
                "", "0: public method void ReflectionTests.InformationLinesQuoteTheWholeStatementOfEachFrame()", "ReflectionTests.cs",
                "    " + line + " >" + source[line - 1], "    " + (line + 1) + " >" + source[line],
            }, lines);
        }

        // R6
        [Fact]
        public void MembersFromLambdasAndReflectiveInvocation()
        {
            // Only the member touched in the lambda body matters; the receiver and arguments are
            // not evaluated.
            Assert.Equal(typeof(string).GetMethod("Substring", new[] { typeof(int) }), ModuleInfo.GetMethod(() => "".Substring(0)));
            Assert.Equal("Length", ModuleInfo.GetProperty(() => "".Length).Name);
            Assert.Equal(typeof(StringBuilder).GetConstructor(new[] { typeof(string) }), ModuleInfo.GetConstructor(() => new StringBuilder("")));
            // The generic argument object in the lambda is replaced by StringBuilder before the
            // call.
            Assert.IsType<StringBuilder>(ModuleInfo.InvokeStaticMethod(() => Activator.CreateInstance<object>(), typeof(StringBuilder)));
            // Traced: the receiver "abc" comes from the lambda, the argument 2 replaces 1, and
            // Substring(2) gives "c".
            Assert.Equal("c", ModuleInfo.InvokeInstanceMethod(() => "abc".Substring(1), Type.EmptyTypes, 2));
            // Traced: the given instance "abc" and argument 'c' replace the lambda's, so IndexOf
            // gives 2; -1 would be returned on failure.
            Assert.Equal(2, ModuleInfo.TryInvokeMethod(-1, () => "abc".IndexOf('b'), Type.EmptyTypes, "abc", 'c'));
            // int has a conversion to long, but string to int has none, so that converter is null.
            Assert.Equal(5L, ModuleInfo.GetConverter<int, long>()(5));
            Assert.Null(ModuleInfo.GetConverter<string, int>());
        }

        // R7
        [Fact]
        public void CashTypeSwitchAndInferenceShorthands()
        {
            // IfNotNull and IfIs fall back to the default when the value is null or of the wrong
            // type.
            Assert.Equal(3, "abc".Cash().IfNotNull(s => s.Length, -1));
            Assert.Equal(-1, TypeInference.Cash<string>(null).IfNotNull(s => s.Length, -1));
            Assert.Equal(0, ((object)5).Cash().IfIs<string, int>(s => s.Length, 0));
            Assert.True("a".Cash() == "a".Cash());
            Assert.Equal(new[] { 7, 7, 7 }, 7.Cash().Repeat(3));
            // TypeSwitch takes the first matching case; a PropertyInfo skips the MethodInfo case
            // and yields "p".
            Assert.Equal("p", ((MemberInfo)typeof(string).GetProperty("Length")).Cash().TypeSwitch("none").Case<MethodInfo>(m => "m").Case<PropertyInfo>(p => "p").Result);
            // No case matches an int, so Default supplies the result 9.
            Assert.Equal(9, TypeInference.Cash((object)3).TypeSwitch(0).Case<string>(s => 1).Default(() => 9));
            // Limit clamps 5 into the range 0 to 3, giving 3.
            Assert.Equal(3, 5.Limit(0, 3));
            var copy = new HashSet<string>(new[] { "a" }, StringComparer.OrdinalIgnoreCase);
            // Copying a set keeps its case-insensitive comparer, so "A" is found.
            var set = TypeInference<string>.Factory.HashSet(copy: copy);
            Assert.True(set.Contains("A") && set.Comparer == copy.Comparer);
            // Without a predicate, GetBase follows InnerException to the last object, the inner
            // exception "i".
            Assert.Equal("i", TypeInference.GetBase(new Exception("o", new Exception("i")), e => e.InnerException).Message);
        }

        /// <summary>
        /// A minimal composite whose Base links form the chain that GetBase walks.
        /// </summary>
        sealed class Node : IComposite<Node>
        {
            public Node(string name, Node @base) { this.Name = name; this.Base = @base; }
            public string Name { get; }
            public Node Base { get; }
        }

        [Fact]
        public void GetBaseTestsOnlyObjectsItReached()
        {
            // With a predicate, GetBase returns the first reached object that satisfies it: the
            // outer exception itself.
            Assert.Equal("o", TypeInference.GetBase(new Exception("o", new Exception("i")), e => e.InnerException, e => e.Message == "o").Message);
            var chain = new Node("a", new Node("b", null));
            Assert.Equal("a", TypeInference.GetBase(chain, n => n.Name == "a", false).Name);
            // When no node in the chain matches, the result is null.
            Assert.Null(TypeInference.GetBase(chain, n => n.Name == "z", false));
        }

        // R8
        static void Guarded(string arg) => arg.ArgumentNotNull();

        [Fact]
        public void ArgumentAndStateGuards()
        {
            // The rewritten stack trace starts at the calling lambda and leaves out the Guarded
            // frame that only forwards the check.
            var e = Assert.ThrowsAny<ArgumentNullException>(() => Guarded(null));
            Assert.StartsWith("0: method void @.<ArgumentAndStateGuards>", e.StackTrace.Trim());
            Assert.DoesNotContain("ReflectionTests.Guarded", e.StackTrace);
            // NotNull throws NullReferenceException, unlike the ArgumentNullException of
            // ArgumentNotNull.
            Assert.ThrowsAny<NullReferenceException>(() => ((object)null).NotNull());
            Assert.ThrowsAny<ArgumentException>(() => false.ArgumentTrue());
            Assert.ThrowsAny<InvalidOperationException>(() => Checker.StateTrue(false));
            // Index 1 lies outside a one-element array, so the range check throws.
            Assert.ThrowsAny<ArgumentOutOfRangeException>(() => Checker.ArgumentInnerRange(new[] { 1 }, 1));
            // Passing checks return quietly; any exception here fails the test.
            Guarded("x");
            true.ArgumentTrue();
            Checker.StateTrue(true);
        }

        [Fact]
        public void TraceExceptionsCarryTheGivenMessage()
        {
            // Each failing guard uses exactly the given text as its message, without a parameter
            // name or extra wording appended.
            var nul = Assert.ThrowsAny<ArgumentNullException>(() => Checker.ArgumentNotNull((string)null, 1, "msg"));
            Assert.Equal("msg", nul.Message);
            var range = Assert.ThrowsAny<ArgumentOutOfRangeException>(() => Checker.ArgumentInnerRange(3, 5, 1, "msg"));
            Assert.Equal("msg", range.Message);
            Assert.Equal("msg", Assert.ThrowsAny<ArgumentException>(() => Checker.ArgumentTrue(false, 1, "msg")).Message);
        }
    }
}
