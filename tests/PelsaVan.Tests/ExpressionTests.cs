/*
 * Tests the expression-tree helper library across several areas. These cover classification
 * between ExpressionType, FundamentalFunction and methods, and builder extensions. They also cover
 * editing with Replace, ReplaceConst, ReplaceOperation and EditNodeType, and structural equality
 * and order through Expression2. Further areas are swapping parameters and labels with
 * Expression2.Convert, changing result types with ConvertTo, and recursion through
 * TypeInference.Recursive. The rest cover delegates from reflection, types defined in code through
 * ModuleInfo, and node dispatch through ExpressionSelector. Most tests build or capture a tree,
 * transform it, then either compile and invoke it or compare its ToString text. ExpressionSample
 * and ExpressionSampleSelector are the fixtures the tests work on.
 */
namespace PelsaVan.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using PelsaVan.Linq.Expressions;
    using PelsaVan.Reflection;
    using Xunit;
    using Assert = Xunit.Assert;

    /// <summary>
    /// Fixture holding a property for member access, a generic method for swapping type arguments,
    /// and a user-defined ~ operator for node-type editing.
    /// </summary>
    public class ExpressionSample
    {
        public string Name { get; set; }
        public string Greet<T>(string tail) { return typeof(T).Name + tail; }
        /// <summary>
        /// Returns its operand unchanged; it exists only so s =&gt; ~s builds a node bound to a
        /// user operator method.
        /// </summary>
        public static ExpressionSample operator ~(ExpressionSample value) { return value; }
    }

    /// <summary>
    /// Overrides only the binary and lambda cases plus Default; Select forwards to SelectCore,
    /// which the tests show routing Add to SelectBinary, a lambda to SelectLambda and a constant to
    /// Default.
    /// </summary>
    public class ExpressionSampleSelector : ExpressionSelector<string>
    {
        public override string Select(Expression node) { return SelectCore(node); }
        protected override string Default { get { return "default"; } }
        protected override string SelectBinary(BinaryExpression node) { return "bin"; }
        protected override string SelectLambda<TFunc>(Expression<TFunc> node) { return "lambda"; }
    }

    /// <summary>E1, E2: builders, classification, editing, searching and comparing trees.</summary>
    public class ExpressionTreeTests
    {
        /// <summary>
        /// Shared across tests; x is bound by the lambda itself but free inside its Body, which the
        /// tests rely on.
        /// </summary>
        static readonly Expression<Func<int, int>> PlusOne = x => x + 1;

        [Fact]
        public void BuildersAndClassification()
        {
            // A compound assignment maps to its base function, and Math.Sqrt maps to Sqrt. Sin
            // maps back to Call because it has no operator node. Divide has combine level 2, and a
            // conditional takes 3 arguments.
            Assert.Equal(FundamentalFunction.Add, ExpressionType.AddAssign.ToFundamentalFunction());
            Assert.Equal(FundamentalFunction.Sqrt, typeof(Math).GetMethod("Sqrt").ToFundamentalFunction());
            Assert.Equal(ExpressionType.Call, FundamentalFunction.Sin.ToExpressionType());
            Assert.Equal(2, ExpressionType.Divide.GetCombineLevel());
            Assert.Equal(3, ExpressionType.Conditional.CountArgument());
            Assert.True(ExpressionType.PostIncrementAssign.IsAssign());
            var x = Expression.Parameter(typeof(double), "x");
            // Builder extensions chain like operators: at x = 3 this gives 3 * 3 + sin 3.
            var f = Expression.Lambda<Func<double, double>>(x.Multiply(x).Add(x.Sin()), x).Compile();
            Assert.Equal(9.0 + Math.Sin(3), f(3));
        }

        [Fact]
        public void ClassificationOfMemberNodesAndShiftBuilding()
        {
            // A property access has no fundamental function, so it classifies as Undefined.
            Assert.Equal(FundamentalFunction.Undefined, ((Expression<Func<string, int>>)(s => s.Length)).Body.ToFundamentalFunction());
            // LeftShift built from 1 and 3 evaluates to 1 << 3 = 8.
            Assert.Equal(8, FundamentalFunction.LeftShift.ToExpresion(new[] { Expression.Constant(1), Expression.Constant(3) }).ToValue());
        }

        [Fact]
        public void TreesAreReplacedSearchedAndCompared()
        {
            var x = PlusOne.Parameters[0];
            // Replacing x with the constant 2 turns x + 1 into a tree whose value is 3.
            Assert.Equal(3, PlusOne.Body.Replace(x, Expression.Constant(2)).ToValue());
            Assert.True(PlusOne.Body.Contains(x));
            Assert.Single(PlusOne.Body.GetParameterList());
            Assert.False(Expression.Constant(3).ContainsFreeParameter());
            // Equality is structural: two separately built 1 + 2 trees are equal, and property
            // accesses are equal only when the member matches.
            Assert.True(Expression2.Equals(Expression.Add(Expression.Constant(1), Expression.Constant(2)), Expression.Add(Expression.Constant(1), Expression.Constant(2))));
            var day = Expression.Parameter(typeof(DateTime), "day");
            Assert.True(Expression2.Equals(Expression.Property(day, "Year"), Expression.Property(day, "Year")));
            Assert.False(Expression2.Equals(Expression.Property(day, "Year"), Expression.Property(day, "Month")));
            int a = 5;
            // Const() marks the captured local, so ReplaceConst turns the closure access into a
            // ConstantExpression holding 5.
            Expression<Func<int>> e = () => a.Const() + 1;
            var left = ((BinaryExpression)e.ReplaceConst().Body).Left;
            Assert.Equal(5, Assert.IsType<ConstantExpression>(left).Value);
            Assert.Equal(ExpressionType.OnesComplement, ((Expression<Func<ExpressionSample, ExpressionSample>>)(s => ~s)).EditNodeType().Body.NodeType);
            var queue = new Queue<string>(new[] { "a", "b" });
            // The chain must run only once: one item is dequeued ("a", giving "A"), so one item
            // remains.
            Assert.Equal("A", ModuleInfo.InvokeInstanceMethod<string>(() => queue.Dequeue().Trim().ToUpper(), Type.EmptyTypes));
            Assert.Single(queue);
        }

        [Fact]
        public void FreeParametersOfLambdas()
        {
            Assert.Empty(PlusOne.GetParameterList());
            Assert.False(PlusOne.ContainsFreeParameter());
            Expression<Func<int, Func<int, int>>> curried = x => y => x + y;
            // In x => y => x + y the Body is the inner lambda, where x is free and y is bound, so
            // only x is listed.
            Assert.Equal(new[] { curried.Parameters[0] }, curried.Body.GetParameterList());
        }

        [Fact]
        public void CompareWithStaticMembers()
        {
            Expression<Func<double, double>> f = x => Math.Sin(x) + Math.PI;
            Expression<Func<double, double>> g = x => Math.Cos(x) + Math.PI;
            Assert.True(Expression2.Equals(f.Body, f.Body));
            // Static members such as Math.PI must not break comparison; Sin versus Cos gives a
            // nonzero order.
            Assert.NotEqual(0, Expression2.Compare(f.Body, g.Body));
        }

        [Fact]
        public void ReplaceOperationKeepsCallsAndMakesOperators()
        {
            // Math.Sqrt stays a Call node, but Math.Pow becomes a Power node; nested
            // decimal.Multiply inside decimal.Add becomes a Multiply operator node.
            Assert.Equal(ExpressionType.Call, TypeInference.Expression(() => Math.Sqrt(2.0)).Body.NodeType);
            Assert.Equal(ExpressionType.Power, TypeInference.Expression(() => Math.Pow(2.0, 3.0)).Body.NodeType);
            Expression<Func<decimal, decimal, decimal, decimal>> nested = (a, b, c) => decimal.Add(decimal.Multiply(a, b), c);
            Assert.Equal(ExpressionType.Multiply, ((BinaryExpression)nested.ReplaceOperation().Body).Left.NodeType);
        }

        [Fact]
        public void PrivateAccessSearchAndPublicMembers()
        {
            // Constructor calls and array indexing do not count as private access.
            Assert.False(((Expression<Func<DateTime>>)(() => new DateTime())).ContainsPrivateAccess());
            var array = Expression.Parameter(typeof(int[]), "array");
            Assert.False(Expression.ArrayAccess(array, Expression.Constant(0)).ContainsPrivateAccess());
            Expression<Func<ExpressionSample, string>> name = s => s.Name;
            // A lambda that already uses only public members keeps its Body instance; log output
            // goes to TextWriter.Null and is discarded.
            Assert.Same(name.Body, ((LambdaExpression)name.ToPublicAccessMembers(System.IO.TextWriter.Null)).Body);
        }
    }

    /// <summary>E3, E4: changing types, converting parameters and labels, recursion.</summary>
    public class ExpressionConversionTests
    {
        [Fact]
        public void ChangingAnExpressionsType()
        {
            // ConvertTo folds a constant into a new ConstantExpression of the target type (1
            // becomes 1.0).
            var one = Assert.IsType<ConstantExpression>(Expression.Constant(1).ConvertTo(typeof(double)));
            Assert.Equal(1.0, one.Value);
            Expression<Func<int, int>> f = x => x + 1;
            var y = Expression.Parameter(typeof(int), "y");
            // Convert swaps the parameter x for y, giving "(y + 1)".
            Assert.Equal("(y + 1)", Expression2.Convert(f.Body, f.Parameters[0], y).ToString());
            Assert.Equal(3.0, typeof(int).GetConverterTo(typeof(double)).Compile().DynamicInvoke(3));
            // A converter is returned only where a conversion exists; DateTime to decimal gives
            // null.
            Assert.Null(typeof(DateTime).GetConverterTo(typeof(decimal)));
            // The whole lambda is retyped to double: 2.5 + 1 = 3.5.
            var g = Assert.IsAssignableFrom<Expression<Func<double, double>>>(f.ConvertTo(typeof(Func<double, double>)));
            Assert.Equal(3.5, g.Compile()(2.5));
        }

        [Fact]
        public void ConverterToString()
        {
            Assert.Equal("3", typeof(int).GetConverterTo(typeof(string)).Compile().DynamicInvoke(3));
        }

        [Fact]
        public void ConvertComparisonsCastsAndNew()
        {
            Expression<Func<int, bool>> positive = x => x > 0;
            Expression<Func<int, double>> sine = x => Math.Sin(x);
            Expression<Func<int, DateTime>> date = x => new DateTime(x, 1, 1);
            Expression<Func<int, Func<int, int>>> adder = x => z => z + x;
            var y = Expression.Parameter(typeof(int), "y");
            Assert.Equal("(y > 0)", Expression2.Convert(positive.Body, positive.Parameters[0], y).ToString());
            Assert.Equal(0.0, Expression.Lambda<Func<int, double>>(Expression2.Convert(sine.Body, sine.Parameters[0], y), y).Compile()(0));
            Assert.Equal(new DateTime(2020, 1, 1), Expression.Lambda<Func<int, DateTime>>(Expression2.Convert(date.Body, date.Parameters[0], y), y).Compile()(2020));
            // Only the outer parameter is swapped; the nested lambda keeps its own z.
            Assert.Equal("z => (z + y)", Expression2.Convert(adder.Body, adder.Parameters[0], y).ToString());
            Expression<Func<int, int[]>> twice = x => new[] { x, x };
            var w = Expression.Parameter(typeof(long), "w");
            // Swapping an int parameter for a long one retypes the array, so w = 4 gives long { 4,
            // 4 }.
            Assert.Equal(new long[] { 4, 4 }, Expression.Lambda<Func<long, long[]>>(Expression2.Convert(twice.Body, twice.Parameters[0], w), w).Compile()(4));
            var z = Expression.Parameter(typeof(int), "z");
            var v = Expression.Parameter(typeof(int), "v");
            var call = Expression.Invoke(Expression.Lambda(Expression.Add(z, v), z), Expression.Condition(Expression.GreaterThan(v, Expression.Constant(0)), Expression.Constant(1), Expression.Constant(2)));
            // v is replaced by w = 5: the condition 5 > 0 picks 1, and invoking z => z + v on it
            // gives 1 + 5 = 6 as a long.
            Assert.Equal(6L, Expression.Lambda<Func<long, long>>(Expression2.Convert(call, v, w), w).Compile()(5));
            var ints = Expression.Parameter(typeof(int[]), "ints");
            var longs = Expression.Parameter(typeof(long[]), "longs");
            // Replacing an int[] parameter with a long[] one retypes the element access, so index
            // 0 reads 7.
            Assert.Equal(7L, Expression.Lambda<Func<long[], long>>(Expression2.Convert(Expression.ArrayAccess(ints, Expression.Constant(0)), ints, longs), longs).Compile()(new long[] { 7 }));
        }

        [Fact]
        public void ConvertLoopsAndLabels()
        {
            var n = Expression.Parameter(typeof(int), "n");
            var acc = Expression.Variable(typeof(int), "acc");
            var end = Expression.Label(typeof(int), "end");
            // Factorial loop: acc starts at 1 and is multiplied by n while n counts down, then
            // breaks with acc; n = 5 gives 120.
            var body = Expression.Block(new[] { acc }, Expression.Assign(acc, Expression.Constant(1)),
                Expression.Loop(Expression.IfThenElse(Expression.GreaterThan(n, Expression.Constant(0)),
                    Expression.Block(Expression.MultiplyAssign(acc, n), Expression.PostDecrementAssign(n)),
                    Expression.Break(end, acc)), end));
            var m = Expression.Parameter(typeof(int), "m");
            Assert.Equal(120, Expression.Lambda<Func<int, int>>(Expression2.Convert(body, n, m), m).Compile()(5));
            var finish = Expression.Label(typeof(int), "finish");
            // Relabeling runs on a task with a 20-second limit, so a hang fails this test rather
            // than blocking the run.
            var relabel = Task.Run(() => Expression2.Convert(body, end, finish));
            Assert.True(relabel.Wait(TimeSpan.FromSeconds(20)));
            // Expressions[1] is the loop after the assignment; its break label must now be the new
            // label.
            Assert.Same(finish, ((LoopExpression)((BlockExpression)relabel.Result).Expressions[1]).BreakLabel);
            var early = Expression.Label(typeof(int), "early");
            var jump = Expression.Block(Expression.Return(early, n), Expression.Label(early, Expression.Constant(0)));
            // Return jumps to early carrying n, so 4 is returned and the label default 0 is
            // skipped.
            Assert.Equal(4, Expression.Lambda<Func<int, int>>(Expression2.Convert(jump, n, m), m).Compile()(4));
            var skip = Expression.Label("skip");
            var over = Expression.Label("over");
            // The goto target is replaced as well as the label it jumps to.
            var skipping = (BlockExpression)Expression2.Convert(Expression.Block(Expression.Goto(skip), Expression.Label(skip)), skip, over);
            Assert.Same(over, ((GotoExpression)skipping.Expressions[0]).Target);
            var w = Expression.Parameter(typeof(long), "w");
            var pick = Expression.Switch(Expression.Constant(1), Expression.Negate(n), Expression.SwitchCase(n, Expression.Constant(1)));
            // The switch value 1 picks the case body n, retyped to long: 4 gives 4.
            Assert.Equal(4L, Expression.Lambda<Func<long, long>>(Expression2.Convert(pick, n, w), w).Compile()(4));
            var guarded = Expression.TryCatch(n, Expression.Catch(Expression.Parameter(typeof(Exception), "e"), Expression.Negate(n)));
            // The try body does not throw, so the converted n gives 4; the catch filter below must
            // survive conversion.
            Assert.Equal(4L, Expression.Lambda<Func<long, long>>(Expression2.Convert(guarded, n, w), w).Compile()(4));
            var filtered = Expression.TryCatch(n, Expression.Catch(typeof(Exception), Expression.Negate(n), Expression.Constant(true)));
            Assert.NotNull(((TryExpression)Expression2.Convert(filtered, n, w)).Handlers[0].Filter);
        }

        [Fact]
        public void ConvertToThroughNewArraysAndSwitches()
        {
            Expression<Func<int, List<int>>> list = c => new List<int>(c);
            // new List<int>(c) is retyped to List<long>, with c still passed as capacity.
            Assert.IsType<List<long>>(((LambdaExpression)list.ConvertTo(typeof(Func<int, List<long>>))).Compile().DynamicInvoke(3));
            Expression<Func<int, int[]>> pair = c => new[] { c, 2 };
            // Both the parameter and the literal 2 are retyped, so 3 gives long { 3, 2 }.
            Assert.Equal(new long[] { 3, 2 }, ((LambdaExpression)pair.ConvertTo(typeof(Func<long, long[]>))).Compile().DynamicInvoke(3L));
            Assert.Equal(typeof(long[]), Expression.NewArrayBounds(typeof(int), Expression.Constant(3)).ConvertTo(typeof(long[])).Type);
            var s = Expression.Parameter(typeof(int), "s");
            var choose = Expression.Switch(s, Expression.Constant(0), Expression.SwitchCase(Expression.Constant(10), Expression.Constant(1)));
            // The switch on s = 1 picks 10, and conversion retypes the result to long.
            Assert.Equal(10L, Expression.Lambda(choose.ConvertTo(typeof(long)), s).Compile().DynamicInvoke(1));
            var unconvertible = Expression.Constant(new ExpressionSample());
            // When any part cannot convert (a constant object, a switch default or a catch body),
            // ConvertTo returns the same node instance unchanged.
            Assert.Same(unconvertible, unconvertible.ConvertTo(typeof(int)));
            var loose = Expression.Switch(typeof(void), s, unconvertible, null, Expression.SwitchCase(Expression.Constant(10), Expression.Constant(1)));
            Assert.Same(loose, loose.ConvertTo(typeof(int)));
            var tried = Expression.MakeTry(typeof(void), Expression.Constant(1), null, null, new[] { Expression.Catch(typeof(Exception), unconvertible) });
            Assert.Same(tried, tried.ConvertTo(typeof(int)));
            var grid = Expression.Parameter(typeof(int[,]), "grid");
            var corner = Expression.Lambda<Func<int[,], int>>(Expression.ArrayAccess(grid, Expression.Constant(0), Expression.Constant(0)), grid);
            // Multidimensional access is retyped along with its array: the one-cell long grid
            // yields 7.
            Assert.Equal(7L, ((LambdaExpression)corner.ConvertTo(typeof(Func<long[,], long>))).Compile().DynamicInvoke(new long[,] { { 7 } }));
        }

        [Fact]
        public void RecursiveLambdasWithTailCalls()
        {
            // Recursive hands the function itself in as r: 5! = 120, and the accumulator form goes
            // (3, 1) → (2, 3) → (1, 6) → (0, 6) = 6.
            Assert.Equal(120, TypeInference.Recursive<Func<int, int>>(r => n => n <= 1 ? 1 : n * r(n - 1))(5));
            Assert.Equal(6, TypeInference.Recursive<Func<int, int, int>>(r => (n, acc) => n == 0 ? acc : r(n - 1, acc * n))(3, 1));
            var rec = Expression.Parameter(typeof(Func<int, int, int>), "r");
            var m = Expression.Parameter(typeof(int), "m");
            var total = Expression.Parameter(typeof(int), "total");
            var passes = new List<int>();
            // The finally runs after the inner call returns, so m values are recorded innermost
            // first: 0, 1, 2, 3.
            var guarded = Expression.TryFinally(
                Expression.Condition(Expression.Equal(m, Expression.Constant(0)), total,
                    Expression.Invoke(rec, Expression.Decrement(m), Expression.Multiply(total, m))),
                Expression.Call(Expression.Constant(passes), "Add", null, m));
            // The definition takes r and returns the quoted inner lambda, the expression form that
            // Recursive accepts here.
            var definition = Expression.Lambda<Func<Func<int, int, int>, Expression<Func<int, int, int>>>>(
                Expression.Quote(Expression.Lambda<Func<int, int, int>>(guarded, m, total)), rec);
            Assert.Equal(6, TypeInference.Recursive(definition)(3, 1));
            Assert.Equal(new[] { 0, 1, 2, 3 }, passes);
        }
    }

    /// <summary>E9, E10, E11: delegates, code-only reflection types, the node dispatcher.</summary>
    public class ExpressionReflectionTests
    {
        [Fact]
        public void DelegatesAndPropertyAccessors()
        {
            // An instance method becomes a delegate taking its instance first: "hello" with 1
            // gives "ello".
            Assert.Equal("ello", typeof(string).GetMethod("Substring", new[] { typeof(int) }).ToDynamicDelegate<Func<string, int, string>>()("hello", 1));
            Assert.Equal(3.0, typeof(Math).GetFunc<double, double>("Sqrt")(9));
            // ExpressionType values become operator delegates: Add(2, 3) = 5, and LessThan returns
            // bool.
            Assert.Equal(5, ExpressionType.Add.ToFunc<int, int>()(2, 3));
            Assert.True(ExpressionType.LessThan.ToFunc<int, bool>()(1, 2));
            var upper = ((Expression<Func<string>>)(() => "abc".ToUpper())).Body;
            // For a call node, GetMember gives the method and GetMemberInstance gives the
            // evaluated target "abc".
            Assert.Equal("ToUpper", upper.GetMember().Name);
            Assert.Equal("abc", upper.GetMemberInstance());
            Assert.Equal(3, typeof(string).GetProperty("Length").ToDelegate("abc").Get());
            var sample = new ExpressionSample();
            // The type list replaces the generic argument object with int and "!" replaces the
            // null argument, giving "Int32!".
            Assert.Equal("Int32!", ModuleInfo.InvokeInstanceMethod<string>(() => sample.Greet<object>(null), new[] { typeof(int) }, "!"));
            var items = new List<int> { 1 };
            // A void method called through a delegate returning object yields null but still runs,
            // so the list is cleared; ToDelegate binds the instance instead.
            Assert.Null(typeof(List<int>).GetMethod("Clear").ToDynamicDelegate<Func<List<int>, object>>()(items));
            Assert.Empty(items);
            items.Add(2);
            Assert.Null(typeof(List<int>).GetMethod("Clear").ToDelegate<Func<object>>(items)());
            Assert.Empty(items);
        }

        [Fact]
        public void CodeOnlyReflectionTypes()
        {
            // Defined types default to object as base; the enum maps 1 to "Red", and a property
            // setter returns void with one parameter named value.
            var type = ModuleInfo.DefineType("MyNs", "MyType");
            Assert.Equal("MyNs.MyType", type.FullName);
            Assert.Equal(typeof(object), type.BaseType);
            var color = ModuleInfo.DefineEnum<int>("MyNs", "Color", values: new[] { new KeyValuePair<int, string>(1, "Red") });
            Assert.True(color.IsEnum);
            Assert.Equal("Red", color.GetEnumName(1));
            Assert.Null(typeof(int).ToParameter("x").DefaultValue);
            var setter = type.DefineProperty("P", typeof(int), setter: true).GetSetMethod();
            Assert.Equal(typeof(void), setter.ReturnType);
            Assert.Equal("value", Assert.Single(setter.GetParameters()).Name);
            var box = ModuleInfo.DefineType("MyNs", "Box", null, System.Reflection.TypeAttributes.Public, new[] { ModuleInfo.DefineGenericParameter("T") }, typeof(object), Type.EmptyTypes);
            // Constructed generic types compare by arguments: different arguments differ, and
            // equal ones are equal with equal hashes, so the set holds one.
            Assert.False(box.MakeGenericType(typeof(int)).Equals(box.MakeGenericType(typeof(string))));
            Assert.Single(new HashSet<Type> { box.MakeGenericType(typeof(int)), box.MakeGenericType(typeof(int)) });
            Assert.Same(box, box.GetGenericTypeDefinition());
        }

        [Fact]
        public void GenericValueTypeWithPlainArguments()
        {
            var def = ModuleInfo.DefineType("MyNs", "Pair", null, System.Reflection.TypeAttributes.Public | System.Reflection.TypeAttributes.Sealed,
                new[] { ModuleInfo.DefineGenericParameter("T") }, typeof(ValueType), Type.EmptyTypes);
            // Deriving from ValueType makes the defined type a value type, and constructing it
            // keeps int as the plain argument.
            Assert.True(def.IsValueType);
            Assert.Equal(typeof(int), def.MakeGenericType(typeof(int)).GetGenericArguments().Single());
        }

        [Fact]
        public void SelectorDispatchesOnNodeKinds()
        {
            var selector = new ExpressionSampleSelector();
            Assert.Equal("bin", selector.Select(Expression.Add(Expression.Constant(1), Expression.Constant(2))));
            Assert.Equal("lambda", selector.Select((Expression<Func<int>>)(() => 1)));
            Assert.Equal("default", selector.Select(Expression.Constant(1)));
        }
    }
}
