namespace PelsaVan.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using PelsaVan.Linq.Expressions;
    using PelsaVan.Reflection;
    using Xunit;
    using Assert = Xunit.Assert;

    public class CodeWritingSample
    {
        public string Name { get; set; }
        public event EventHandler Changed;
    }

    /// <summary>E5: expressions written as C# text.</summary>
    public class CodeWritingExpressionTests
    {
        /// <summary>
        /// Only the body is written, so parameters show by their names and the lambda header never
        /// appears.
        /// </summary>
        static string Text<T>(Expression<T> lambda) { return lambda.Body.ToFormulationText(); }

        [Fact]
        public void ExpressionsAsText()
        {
            Assert.Equal("x + 1", Text<Func<int, int>>(x => x + 1));
            Assert.Equal("Math.Sqrt(x)", Text<Func<double, double>>(x => Math.Sqrt(x)));
            int a = 2;
            var writer = new StringWriter();
            // WriteExpression returns the evaluated value and writes the type, the text and the
            // result, with the captured local shown by its name: "int a * 3 = 6".
            Assert.Equal(6, writer.WriteExpression(() => a * 3));
            Assert.Equal("int a * 3 = 6", writer.ToString().Trim());
        }

        [Fact]
        public void ParenthesesOfRightOperands()
        {
            // Subtraction and division are not associative, so a right operand of the same
            // precedence keeps its parentheses, while a left one needs none, as the third case
            // shows.
            Assert.Equal("a - (b + c)", Text<Func<int, int, int, int>>((a, b, c) => a - (b + c)));
            Assert.Equal("a / (b / c)", Text<Func<int, int, int, int>>((a, b, c) => a / (b / c)));
            Assert.Equal("a - b - c", Text<Func<int, int, int, int>>((a, b, c) => a - b - c));
        }

        [Fact]
        public void ArraysIndexersAndUnaryNodes()
        {
            Assert.Equal("a[0] + a.Length", Text<Func<int[], int>>(a => a[0] + a.Length));
            var array = Expression.Parameter(typeof(int[]), "array");
            var i = Expression.Parameter(typeof(int), "i");
            Assert.Equal("array[i]", Expression.ArrayAccess(array, i).ToFormulationText());
            Assert.Equal("new int[3]", Expression.NewArrayBounds(typeof(int), Expression.Constant(3)).ToFormulationText());
            // Contains rather than Equal, so the exact spacing of the increment form is not
            // pinned.
            Assert.Contains("+1", Expression.Increment(i).ToFormulationText());
            // A checked conversion is written as a plain cast, so the checked context does not
            // show in the text.
            Assert.Equal("(long) i", Expression.ConvertChecked(i, typeof(long)).ToFormulationText());
        }

        [Fact]
        public void BlocksAndLoops()
        {
            var i = Expression.Variable(typeof(int), "i");
            var j = Expression.Variable(typeof(int), "j");
            // Block variables are declared at the top, each as its own "int i;" statement.
            var block = Expression.Block(new[] { i, j }, Expression.Assign(i, Expression.Constant(1)), i).ToFormulationText();
            Assert.Contains("int i;", block);
            Assert.Contains("int j;", block);
            // Inside a lambda the last expression of a block becomes a return statement.
            Assert.Contains("return i;", Expression.Lambda<Func<int>>(Expression.Block(new[] { i }, Expression.Assign(i, Expression.Constant(1)), i)).ToFormulationText());
            var end = Expression.Label("end");
            // The body increments first and breaks when the test fails, so it is written as a
            // do-while with the test after the body.
            var doLoop = Expression.Block(new[] { i }, Expression.Assign(i, Expression.Constant(0)),
                Expression.Loop(Expression.Block(Expression.PostIncrementAssign(i),
                    Expression.IfThenElse(Expression.LessThan(i, Expression.Constant(3)), Expression.Empty(), Expression.Break(end))), end));
            var text = doLoop.ToFormulationText();
            Assert.Contains("i = 0;", text);
            Assert.Contains("while (i < 3);", text);
            var e = Expression.Parameter(typeof(Exception), "e");
            Assert.Contains("throw", Expression.TryCatch(Expression.Empty(), Expression.Catch(e, Expression.Rethrow())).ToFormulationText());
        }
    }

    /// <summary>E6, E7: declarations and literals as C# source.</summary>
    public class CodeWritingDeclarationTests
    {
        static string Write(Action<ClrCodeBuilder> write)
        {
            var writer = new StringWriter();
            write(new ClrCodeBuilder(writer));
            return writer.ToString();
        }

        /// <summary>
        /// Collapses every run of spaces and line breaks to one space, so the asserts do not depend
        /// on indentation or newline style.
        /// </summary>
        static string Squeeze(string text) { return string.Join(" ", text.Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)); }

        [Fact]
        public void DeclarationsAsSource()
        {
            Assert.Equal("int x = 5;", Write(b => b.NextVariableDefinition(typeof(int), "x").NextAssignment().NextValue(5).EndStatement()).Trim());
            Assert.Equal("public string Name { get; set; }", Squeeze(Write(b => b.Definition(typeof(CodeWritingSample).GetProperty("Name")))));
            Assert.Equal("public event System.EventHandler Changed;", Squeeze(Write(b => b.Definition(typeof(CodeWritingSample).GetEvent("Changed")))));
            // An enum is wrapped in its namespace, with the underlying type and every member's
            // explicit value.
            Assert.StartsWith("namespace System { public enum DayOfWeek : int { Sunday = 0, Monday = 1,", Squeeze(Write(b => b.Definition(typeof(DayOfWeek), null))));
        }

        [Fact]
        public void GenericAndStructDeclarations()
        {
            Assert.Contains("public class List<T> :", Write(b => b.Definition(typeof(List<>), () => { })));
            Assert.Contains("public struct KeyValuePair<TKey, TValue> {", Squeeze(Write(b => b.Definition(typeof(KeyValuePair<,>), () => { }))));
            // The struct constraint of a generic parameter is written as a where clause.
            Assert.Contains("public struct Nullable<T> where T : struct {", Squeeze(Write(b => b.Definition(typeof(Nullable<>), () => { }))));
        }

        [Fact]
        public void OperatorReturnTypes()
        {
            // And returns the operand type, comparisons return bool, and ++ returns the operand
            // type.
            Assert.Contains("CodeWritingSample operator & (", Write(b => b.Definition(ExpressionType.And, typeof(CodeWritingSample), p => { })));
            Assert.StartsWith("public static bool operator <", Write(b => b.Definition(ExpressionType.LessThan, typeof(CodeWritingSample), p => { })).Trim());
            Assert.Contains("CodeWritingSample operator ++ (", Write(b => b.Definition(ExpressionType.PostIncrementAssign, typeof(CodeWritingSample), p => { })));
        }

        [Fact]
        public void LiteralsAsSource()
        {
            var literal = new ClrCodeLiteralizer();
            // Text without escapes is written verbatim; a quote switches to the regular form with
            // a backslash escape.
            Assert.Equal("@\"abc\"", literal.Literalize("abc"));
            Assert.Equal("\"a\\\"b\"", literal.Literalize("a\"b"));
            Assert.Equal("5L", literal.Literalize(5L));
            // C# has no byte suffix, so a byte is written as a cast of a hex literal.
            Assert.Equal("(byte)(0x0A)", literal.Literalize((byte)10));
            Assert.Equal("double.NaN", literal.Literalize(double.NaN));
            // Checked by round trip, not text: 0.1 + 0.2 is 0.30000000000000004, so the literal
            // must keep every digit; the suffix is removed before parsing.
            Assert.Equal(0.1 + 0.2, double.Parse(literal.Literalize(0.1 + 0.2).TrimEnd('D'), CultureInfo.InvariantCulture));
            Assert.Equal(1f / 3, float.Parse(literal.Literalize(1f / 3).TrimEnd('F'), CultureInfo.InvariantCulture));
            Assert.Equal("new System.DateTime(2020, 1, 2)", literal.Literalize(new DateTime(2020, 1, 2)));
            Assert.Equal("System.DayOfWeek.Monday", literal.Literalize(DayOfWeek.Monday));
            Assert.False(literal.IsLiteralizable(typeof(object)));
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE uses a comma as decimal separator; literals must still use a period
                // whatever the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("1.5D", literal.Literalize(1.5));
                Assert.Equal("1.5F", literal.Literalize(1.5f));
                Assert.Equal("1.5M", literal.Literalize(1.5m));
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is restored for later tests on the
                // same thread.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }

    /// <summary>E8: run-time compilation.</summary>
    public class CodeWritingCompilerTests
    {
        [Fact]
        public void RunTimeCompilation()
        {
            Assert.Equal(3, new CSharpFunctionCompiler<int>().CompiledValue("return 1 + 2;", false));
            // List<int> is used unqualified, so the default compile has System.Collections.Generic
            // in scope.
            Assert.Equal(2, new CSharpFunctionCompiler<int>().CompiledValue("return new List<int> { 1, 2 }.Count;"));
            Assert.Equal(7, new CSharpFunctionCompiler<Expression<Func<int, int>>>().CompiledExpression("x => x * 2 + 1", false).Compile()(3));
            var errors = new StringWriter();
            // A failed compile returns null and writes the errors under a heading to the given
            // writer.
            Assert.Null(new CSharpDLLCompiler().Compile(errors, "class X { int }"));
            Assert.Contains("# Compiled Errors #", errors.ToString());
        }

        [Fact]
        public void CompiledExpressionWithLongerNumbers()
        {
            var compiler = new CSharpFunctionCompiler<Expression<Func<double, double>>>();
            // At x = 3 this gives 3 + 1 + 10 = 14; the two-digit constant checks longer numbers.
            Assert.Equal(14.0, compiler.CompiledExpression("x => x + 1 + 10", false).Compile()(3));
            Assert.Equal(2.0, compiler.CompiledExpression("x => System.Math.Log10(x)", false).Compile()(100));
        }

        [Fact]
        public void ReadStatementFromStandardInput()
        {
            var input = Console.In;
            try
            {
                Console.SetIn(new StringReader("int a = 1;\n"));
                Assert.Equal("int a = 1;", CSharpFunctionCompiler<int>.ReadStatement());
                Console.SetIn(new StringReader("int b = 2"));
                // Input without a final newline still yields the statement.
                Assert.Equal("int b = 2", CSharpFunctionCompiler<int>.ReadStatement());
            }
            finally
            {
                // Console.In is process-wide, so it is put back even when an assert fails.
                Console.SetIn(input);
            }
        }

        [Fact]
        public void ReturnCodeOfStatements()
        {
            // Leading statements pass through; the last one becomes a return cast to T, joined
            // with \r\n.
            Assert.Equal("var a = 2;\r\nreturn (int)(a * 3);", CSharpFunctionCompiler<int>.ToReturnCode(new[] { "var a = 2;", "a * 3" }));
            Assert.True(CSharpFunctionCompiler<int>.IsInputCode("a = 1"));
            // "<=" and a lambda's "=>" contain '=' but are not assignments.
            Assert.False(CSharpFunctionCompiler<int>.IsInputCode("a <= 1"));
            Assert.False(CSharpFunctionCompiler<int>.IsInputCode("new Func<int, int>(x => x + 1)(2)"));
            // The cast uses the full type name, while the expression text stays as given.
            Assert.Equal("return (System.Collections.Generic.List<int>)(new List<int>());", CSharpFunctionCompiler<List<int>>.ToReturnCode(new[] { "new List<int>()" }));
            // Whitespace-only input returns default(T).
            Assert.Equal("return default(int);", CSharpFunctionCompiler<int>.ToReturnCode(new[] { " " }));
            Assert.Equal("var format = 2;\r\nreturn (int)(format);", CSharpFunctionCompiler<int>.ToReturnCode(new[] { "var format = 2;", "format" }));
        }
    }
}
