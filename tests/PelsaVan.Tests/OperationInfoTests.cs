/*
 * Exercises the OperationInfo registry, which pairs each supported value type with an info object
 * that supplies constants, validity checks, arithmetic, comparison, parsing and formatting for
 * that type. Tests reach that behaviour three ways: through the info instance itself, through the
 * static Invoke and Func shortcuts, and through the Method getters that hand out MethodInfo
 * objects for expression trees. Two private helpers are shared by the tests. Invariant pins the
 * thread culture around any code that parses or prints numbers. Style builds a NumberFormat that
 * differs only in its ExtendedNumberStyles.
 */
namespace PelsaVan.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Numerics;
    using System.Reflection;
    using System.Threading;
    using PelsaVan.ComponentModel;
    using PelsaVan.Numerics;
    using PelsaVan.Text;
    using Xunit;
    using Assert = Xunit.Assert;

    public class OperationInfoTests
    {
        /// <summary>
        /// Runs the body under the invariant culture and restores the previous culture in finally,
        /// even if an assertion throws, so texts such as "2.5" or "1.234" mean the same on every
        /// machine.
        /// </summary>
        private static void Invariant(Action body)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { body(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        /// <summary>
        /// Builds a NumberFormat that sets only the style; every other argument is left at null,
        /// false or -1, so each test varies the style alone.
        /// </summary>
        private static NumberFormat Style(ExtendedNumberStyles style)
        {
            return new NumberFormat(null, style, -1, false, null, null, null);
        }

        // O1
        [Fact]
        public void Registry_FindsTheInfoOfEachTypeTheCodeProvidesFor()
        {
            // Maps each value type to the concrete info class the registry is expected to return,
            // including constructed generic infos for nullable, enum, pair and Indexed types.
            var expected = new Dictionary<Type, Type>
            {
                { typeof(int), typeof(OperationInfoInt) },
                { typeof(long), typeof(OperationInfoLong) },
                { typeof(float), typeof(OperationInfoFloat) },
                { typeof(double), typeof(OperationInfoDouble) },
                { typeof(decimal), typeof(OperationInfoDecimal) },
                { typeof(BigInteger), typeof(OperationInfoBigInteger) },
                { typeof(bool), typeof(OperationInfoBoolean) },
                { typeof(Complex), typeof(OperationInfoComplex) },
                { typeof(DateTime), typeof(OperationInfoDateTime) },
                { typeof(TimeSpan), typeof(OperationInfoTimeSpan) },
                { typeof(string), typeof(OperationInfoString) },
                { typeof(int?), typeof(OperationInfoNullable<int>) },
                { typeof(DayOfWeek), typeof(OperationInfoEnum<DayOfWeek>) },
                { typeof(Expression), typeof(OperationInfoExpression) },
                { typeof(KeyValuePair<string, int>), typeof(OperationInfoKeyValuePair<string, int>) },
                { typeof(Indexed<int>), typeof(OperationInfoIndexed<int>) },
                { typeof(Indexes2), typeof(OperationInfoIndexes2) },
                { typeof(PointF), typeof(OperationInfoPointF) },
                { typeof(SizeF), typeof(OperationInfoSizeF) },
                { typeof(RectangleF), typeof(OperationInfoRectangleF) },
                { typeof(Rectangle), typeof(OperationInfoRectangle) },
                { typeof(EquivalentExpressions), typeof(OperationInfoEquivalentExpressions) },
            };
            foreach (var pair in expected)
            {
                // The null-conditional call turns a missing info into a plain mismatch against
                // null instead of a NullReferenceException.
                Assert.Equal(pair.Value, OperationInfo.Info(pair.Key)?.GetType());
            }
            Assert.Equal(typeof(OperationInfo<int>), OperationInfo.InfoType(typeof(int)));
            // Types without an info, such as object, get null rather than a default
            // implementation.
            Assert.Null(OperationInfo<object>.Info);
        }

        // O2
        [Fact]
        public void Constants_AndValidity_FollowEachType()
        {
            // For int the invalid marker is int.MinValue, and NaN counts as invalid for double.
            Assert.Equal(int.MinValue, OperationInfo.ConstInvalid<int>());
            Assert.False(OperationInfo.IsValid(double.NaN));
            Assert.Equal(TimeSpan.FromSeconds(90), OperationInfo.ConstInt<TimeSpan>(90));
            // Any nonzero integer becomes true for bool: 2 yields true.
            Assert.True(OperationInfo.ConstInt<bool>(2));
            // Near-equal reals count as the same value, so a difference of 1e-10 still matches.
            Assert.True(OperationInfo.IsSameValue(3.0000000001, 3));
            Assert.Equal(long.MinValue, OperationInfo.InvalidObject(typeof(long)));
            Assert.True(OperationInfo.IsMinus(-3));
            Assert.Equal(Complex.One, OperationInfo.One<Complex>());
            Assert.Equal((float)Math.PI, OperationInfo.ConstPI<float>());
        }

        // O3
        [Fact]
        public void Arithmetic_ThroughFuncAndInvoke()
        {
            Assert.Equal(5, OperationInfo.Invoke.Add(2, 3));
            // Integer results drop the fraction: the square root of 17 is about 4.12 and gives 4.
            Assert.Equal(4, OperationInfo.Invoke.Sqrt(17));
            Assert.Equal(1024.0, OperationInfo.Invoke.Pow(2.0, 10));
            // 3^40 lies beyond long.MaxValue, so this checks that BigInteger powers are computed
            // without a 64-bit overflow.
            Assert.Equal(BigInteger.Parse("12157665459056928801"), OperationInfo.Invoke.Pow(new BigInteger(3), 40));
            // On nullable ints, Add treats null as absent and returns the other operand, while
            // Subtract and Divide return null when either side is null.
            Assert.Equal(5, OperationInfo.Invoke.Add<int?>(null, 5));
            Assert.Null(OperationInfo.Invoke.Subtract<int?>(null, 5));
            Assert.Null(OperationInfo.Invoke.Divide<int?>(5, null));
            // Traced: (1 + 2i)(3 − i) = 3 − i + 6i − 2i² = 5 + 5i.
            Assert.Equal(new Complex(5, 5), OperationInfo.Invoke.Multiply(new Complex(1, 2), new Complex(3, -1)));
            Assert.Equal(5f, OperationInfo.Invoke.Add(2f, 3f));
            Assert.Equal(49, OperationInfo.Func<int>.Square(7));
            // Coalesce returns the first non-null argument.
            Assert.Equal("x", OperationInfo.Invoke.Coalesce<string>(null, "x"));
        }

        // O3: a method handed out by Method builds a working expression tree node (also under Mono).
        [Fact]
        public void Method_GivesMethodsThatWorkInExpressionTrees()
        {
            var x = Expression.Parameter(typeof(int), "x");
            var y = Expression.Parameter(typeof(int), "y");
            var method = OperationInfo.Method.Add(typeof(int));
            Assert.NotNull(method);
            // The handed-out MethodInfo is passed to Expression.Add as the implementing method, so
            // the compiled lambda calls it for 2 + 3.
            var add = Expression.Lambda<Func<int, int, int>>(Expression.Add(x, y, method), x, y).Compile();
            Assert.Equal(5, add(2, 3));
            // For double, Sin is Math.Sin itself rather than a wrapper.
            Assert.Equal(typeof(Math).GetMethod("Sin"), OperationInfo.Method.Sin(typeof(double)));

            // Sweeps every type against every getter that takes a single Type; any getter whose
            // method cannot be used in a tree makes Compile or the node factory throw.
            var types = new[] { typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal), typeof(BigInteger), typeof(bool), typeof(Complex), typeof(TimeSpan), typeof(int?) };
            // Selects the non-generic getters of OperationInfo.Method whose only parameter is a
            // Type.
            var getters = typeof(OperationInfo.Method).GetMethods()
                .Where(m => !m.IsGenericMethod && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(Type) }));
            foreach (var type in types)
            {
                foreach (var getter in getters)
                {
                    method = (MethodInfo)getter.Invoke(null, new object[] { type });
                    // A null result means the type has no such operation, so nothing is built for
                    // it.
                    if (method == null) continue;
                    var parameters = method.GetParameters().Select((p, i) => Expression.Parameter(p.ParameterType, "p" + i)).ToArray();
                    Expression node = Expression.Call(method, parameters);
                    ExpressionType nodeType;
                    // When the getter name is also an ExpressionType name, the method is wrapped
                    // in the matching operator node rather than a plain call. AndAlso and OrElse
                    // stay plain calls, because short-circuit nodes have their own requirements on
                    // the method.
                    if (Enum.TryParse(getter.Name, out nodeType) && getter.Name != "AndAlso" && getter.Name != "OrElse")
                    {
                        // Two parameters give a binary node with liftToNull false; one parameter
                        // gives a unary node typed by the method's return type.
                        node = parameters.Length == 2
                            ? (Expression)Expression.MakeBinary(nodeType, parameters[0], parameters[1], false, method)
                            : Expression.MakeUnary(nodeType, parameters[0], method.ReturnType, method);
                    }
                    Expression.Lambda(node, parameters).Compile();
                }
            }
        }

        /// <summary>
        /// Each case tells arcsine from arccosine: Asin(1) is π/2, whereas Acos(−1) is π.
        /// </summary>
        [Fact]
        public void Asin_AndAcos_AreNotSwapped()
        {
            Assert.Equal(Math.PI / 2, OperationInfo.Invoke.Asin(1.0));
            Assert.Equal(Math.PI, OperationInfo.Invoke.Acos(-1.0));
            // For int the fraction is dropped: π/2 ≈ 1.57 gives 1, and π ≈ 3.14 gives 3.
            Assert.Equal(1, OperationInfo.Invoke.Asin(1));
            Assert.Equal(3, OperationInfo.Invoke.Acos(-1));
            // The decimal result is rounded to 13 places before comparing with π/2.
            Assert.Equal(1.5707963267949m, Math.Round(OperationInfo.Invoke.Asin(1m), 13));
            Assert.Equal(BigInteger.One, OperationInfo.Invoke.Asin(BigInteger.One));
            Assert.Equal(typeof(Math).GetMethod("Asin"), OperationInfo.Method.Asin(typeof(double)));
        }

        // O4
        [Fact]
        public void Compare_AndEquality_ByType()
        {
            // A null nullable sorts before any value.
            Assert.Equal(-1, OperationInfo<int?>.Info.Compare(null, 1));
            // Pairs compare by key first and then by value: equal keys 1 and values 2 < 3 give a
            // negative result.
            Assert.True(OperationInfo<KeyValuePair<int, int>>.Info.Compare(new KeyValuePair<int, int>(1, 2), new KeyValuePair<int, int>(1, 3)) < 0);
            Assert.True(OperationInfo.Func<int>.GreaterThan(3, 2));
            Assert.True(OperationInfo<Point>.Info.Equals(new Point(1, 2), new Point(1, 2)));
        }

        /// <summary>
        /// Keys of type object have no info, yet the same key reference with equal values must
        /// still compare as zero. A different key object or a different value must not.
        /// </summary>
        [Fact]
        public void PairCompare_WithoutKeyInfo_EqualPairsGiveZero()
        {
            var key = new object();
            var info = OperationInfo<KeyValuePair<object, int>>.Info;
            Assert.Equal(0, info.Compare(new KeyValuePair<object, int>(key, 1), new KeyValuePair<object, int>(key, 1)));
            Assert.NotEqual(0, info.Compare(new KeyValuePair<object, int>(key, 1), new KeyValuePair<object, int>(new object(), 1)));
            Assert.NotEqual(0, info.Compare(new KeyValuePair<object, int>(key, 1), new KeyValuePair<object, int>(key, 2)));
        }

        // O5
        [Fact]
        public void Parse_TextIntoValues()
        {
            Invariant(() =>
            {
                // A "0x" prefix makes the text hexadecimal, and an unparsable text returns the
                // supplied default.
                Assert.Equal(31, "0x1F".To<int>());
                Assert.Equal(-1, "abc".To<int>(-1));
                Assert.True("17".TryParse(out int parsed) && parsed == 17);
                Assert.Equal(2.5f, "2.5".To<float>());
                Assert.Equal(new Complex(-1, -2), "-1 - 2 i".To<Complex>());
                // The signs inside the exponents "E-20" and "E+30" must not be taken as the
                // separator between real and imaginary parts.
                Assert.Equal(new Complex(1e-20, 0), "1E-20".To<Complex>());
                Assert.Equal(new Complex(0, -3e30), "-3E+30 i".To<Complex>());
                Assert.Equal(new DateTime(2020, 1, 2), "2020/01/02".To<DateTime>());
                Assert.Equal(new TimeSpan(1, 2, 3), "01:02:03".To<TimeSpan>());
                Assert.Equal(new PointF(3.5f, 4), "3.5,4".To<PointF>());
                // Flag enums parse names joined by "|", with or without surrounding spaces.
                Assert.Equal(FileAttributes.ReadOnly | FileAttributes.Hidden, "ReadOnly|Hidden".To<FileAttributes>());
                Assert.Equal(FileAttributes.ReadOnly | FileAttributes.Hidden, "ReadOnly | Hidden".To<FileAttributes>());
                // Traced: binary 101 = 5, octal 10 = 8, and hex FF with a leading minus is −255.
                Assert.Equal(5, "101".To<int>(Style(ExtendedNumberStyles.BitNumber)));
                Assert.Equal(8, "10".To<int>(Style(ExtendedNumberStyles.OctNumber)));
                Assert.Equal(-255, "-FF".To<int>(Style(ExtendedNumberStyles.HexNumber)));
                // In the CharWord style each character is one byte, with the first character
                // highest: "A" = 0x41 ends up in the top byte.
                Assert.Equal(0x41424344, "ABCD".To<int>(Style(ExtendedNumberStyles.CharWord)));
            });
        }

        // O6
        [Fact]
        public void Format_ValuesByNumberFormat()
        {
            Invariant(() =>
            {
                // An integer width of 5 right-aligns 42 with three leading spaces.
                Assert.Equal("   42", 42.ToString<int>(NumberFormats.Integer(5)));
                Assert.Equal("101", OperationInfo<int>.Info.ToString(5, Style(ExtendedNumberStyles.BitNumber)));
                Assert.Equal("FF", OperationInfo<int>.Info.ToString(255, Style(ExtendedNumberStyles.HexNumber)));
                Assert.Equal("none", ((int?)null).ToStringOrNull("none"));
                // Hours are written plainly, while minutes and seconds get two digits with unit
                // letters.
                Assert.Equal("1 h 02 m 03 s", OperationInfoTimeSpan.ToString(new TimeSpan(1, 2, 3)));
                // Text wider than the width of 4 is replaced by asterisks rather than cut.
                Assert.Equal("****", OperationInfoConverter.ToString("123456", 4, TextAlignment.HorizontalDock));
                // Array elements are joined by single spaces.
                Assert.Equal("1 2 3", OperationInfo.ToString(new[] { 1, 2, 3 }));
            });
        }

        [Fact]
        public void TryRoundTrip_CutsOnlyTheFractionOfAReal()
        {
            // A nine-digit integer part cannot fit the limit of 5, so null is returned rather than
            // cutting integer digits. The fractional case shortens to the five characters "1.234".
            Assert.Null(OperationInfoDouble.TryRoundTrip(true, 123456789.0, 5));
            Invariant(() => Assert.Equal("1.234", OperationInfoDouble.TryRoundTrip(true, 1.23456789, 5)));
        }

        [Fact]
        public void CharWords_AndRealsInHex_RoundTrip()
        {
            Invariant(() =>
            {
                // The samples hold bytes that are also separators, signs or a line feed, plus a
                // negative and a large value, so the text must round-trip despite those
                // characters.
                foreach (var style in new[] { ExtendedNumberStyles.CharWord, ExtendedNumberStyles.CharWord5 })
                {
                    // 0x20 space, 0x2C ",", 0x2D "-", 0x2B "+", 0x0A line feed
                    foreach (var value in new[] { 0x2041, 0x412C42, 0x2D41, 0x2B, 0x0A41, -0x2041, 123456789 })
                    {
                        var text = OperationInfo<int>.Info.ToString(value, Style(style));
                        Assert.Equal(value, text.To<int>(-1, Style(style)));
                    }
                }
                var hex = Style(ExtendedNumberStyles.HexNumber);
                // In the hex style a real is written as its IEEE 754 bit pattern, and parsing
                // accepts the same pattern behind a "0x" prefix.
                Assert.Equal("BFF8000000000000", OperationInfo<double>.Info.ToString(-1.5, hex));
                Assert.Equal(-1.5, "0xBFF8000000000000".To<double>(hex));
                Assert.Equal(-1.5f, OperationInfo<float>.Info.ToString(-1.5f, hex).To<float>(hex));
            });
        }

        // O7
        [Fact]
        public void FunctionNames_ToDelegates_ComposedAndInverted()
        {
            // Each function maps to its inverse, and Pow is marked as a function whose second
            // operand is an integer.
            Assert.Equal(FundamentalFunction.Asin, FundamentalFunction.Sin.ToInverse());
            Assert.Equal(FundamentalFunction.Subtract, FundamentalFunction.Add.ToInverse());
            Assert.True(FundamentalFunction.Pow.IsBinaryInt());
            Assert.Equal(7, ((Func<int, int, int>)FundamentalFunction.Add.ToDelegate<int>())(3, 4));
            var flags = FundamentalUnaryFunctions.Negate | FundamentalUnaryFunctions.Square;
            // Traced: Negate then Square turns −3 into 3 and then 9. The inverse runs backwards,
            // so the square root gives 3 and Negate gives −3.
            Assert.Equal(9, flags.ToDelegate<int>()(-3));
            Assert.Equal(-3.0, flags.ToInverseDelegate<double>()(9.0));
            // The short name "Sub" is listed as an alias of Subtract.
            Assert.Contains(OperationInfo.FundamentalFunctionList, p => p.Key == "Sub" && p.Value == FundamentalFunction.Subtract);
        }

        [Fact]
        public void ExpressionInfo_ReciprocalUsesTheOperandType()
        {
            var x = Expression.Parameter(typeof(double), "x");
            // The reciprocal is built on a double parameter, so its constant 1 must take the
            // operand's type for the division node to build; 1/4 gives 0.25.
            var reciprocal = OperationInfo.Invoke.Reciprocal<Expression>(x);
            Assert.Equal(0.25, Expression.Lambda<Func<double, double>>(reciprocal, x).Compile()(4));
        }

        [Fact]
        public void ExpressionInfo_ParsesCSharpLambdaText()
        {
            Expression<Func<int, int>> parsed;
            // C# source text with a return statement parses into a typed lambda that adds one.
            Assert.True(OperationInfo<Expression<Func<int, int>>>.Info.TryParse("return x => x + 1;", null, out parsed));
            Assert.Equal(3, parsed.Compile()(2));
        }
    }
}
