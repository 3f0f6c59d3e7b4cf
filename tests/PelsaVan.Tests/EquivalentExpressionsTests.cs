/*
 * Checks the symbolic expression type and the generic number base classes. Trees are built from
 * LINQ expressions with Ee, or with the operators on EquivalentExpressions. Equate simplifies them
 * under EquateOptions flags. Each result is checked two ways: by its prefix ToString form, and by
 * compiling MakeExpression through Eval over the shared X and Y parameters. The Real and RealInfo
 * pair is a minimal number type, and OperationInfo<Real> must be registered before its operators
 * or functions are used.
 */
namespace PelsaVan.Tests
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using PelsaVan.Numerics;
    using Xunit;
    using Assert = Xunit.Assert;

    public class EquivalentExpressionsTests
    {
        /// <summary>
        /// X and Y are shared so that trees built by Ee and the lambda made in Eval use the same
        /// ParameterExpression instances; a tree over other parameter objects would fail to compile
        /// in Eval.
        /// </summary>
        private static readonly ParameterExpression X = Expression.Parameter(typeof(double), "x");
        private static readonly ParameterExpression Y = Expression.Parameter(typeof(double), "y");

        /// <summary>
        /// Rebuilds a LINQ tree with MakeExpression, wraps it in a two-argument lambda over X and
        /// Y, and compiles it on each call; y defaults to 0 for trees that use only x.
        /// </summary>
        private static double Eval(EquivalentExpressions ee, double x, double y = 0)
        {
            return Expression.Lambda<Func<double, double, double>>(ee.MakeExpression(), X, Y).Compile()(x, y);
        }

        private static EquivalentExpressions Ee(Expression ex)
        {
            return EquivalentExpressions.FromExpression(ex);
        }

        // O8
        [Fact]
        public void FromExpression_ThroughEquate_BackToExpression()
        {
            // CompoundSumToMultiply turns x + x into 2 * x, printed in prefix form with D-suffixed
            // constants; at x = 3 it gives 6.
            var sum = Ee(Expression.Add(X, X)).Equate(EquateOptions.CompoundSumToMultiply | EquateOptions.ReduceConstAdd);
            Assert.Equal("(*, 2D, x)", sum.ToString());
            Assert.Equal(6.0, Eval(sum, 3));

            var square = Ee(Expression.Multiply(X, X)).Equate(EquateOptions.CompoundProductToPower | EquateOptions.ReduceConstAdd);
            Assert.Equal("(^, x, 2D)", square.ToString());
            Assert.Equal(9.0, Eval(square, 3));

            // Mixes operator-built sums and products with a plain double divisor: (3 + 2) * 3 / 2
            // = 7.5.
            var ops = (Ee(X) + Ee(Y)) * Ee(X) / 2.0;
            Assert.Equal(7.5, Eval(ops, 3, 2));
            // asin(3 / 4) is about 0.848062078981481, compared to 12 decimal places.
            Assert.Equal(0.848062078981481, Eval(Ee(Expression.Divide(X, Expression.Constant(4.0))).Asin(), 3), 12);
            Assert.True(Ee(Expression.Constant(0.0)) == 0);
            Assert.False(Ee(Expression.Constant(2.0)) == 0);
            var n = Expression.Parameter(typeof(int), "n");
            // Shift also works on an int parameter: Shift(-2) maps 16 to 4, the same as 16 >> 2.
            Assert.Equal(4, Expression.Lambda<Func<int, int>>(Ee(n).Shift(-2).MakeExpression(), n).Compile()(16));
        }

        [Fact]
        public void EquateDefaultAll_SimplifiesSumsAfterNothingToDistribute()
        {
            Assert.Equal("(*, 2D, x)", Ee(Expression.Add(X, X)).Equate(EquateOptions.DefaultAll).ToString());
            // x - x collapses to the constant 0D under DefaultAll, and x * x becomes a power only
            // once PriorCompoundingToPower is added to DefaultAll.
            Assert.Equal("0D", Ee(Expression.Subtract(X, X)).Equate(EquateOptions.DefaultAll).ToString());
            Assert.Equal("(^, x, 2D)", Ee(Expression.Multiply(X, X)).Equate(EquateOptions.DefaultAll | EquateOptions.PriorCompoundingToPower).ToString());
            // DistributeProduct on x / y keeps the value intact: 3 / 2 = 1.5.
            var xy = Ee(Expression.Divide(X, Y)).Equate(EquateOptions.DistributeProduct);
            Assert.Equal(1.5, Eval(xy, 3, 2));
        }

        [Fact]
        public void UnfoldPowerFunction_LogOfPower_GivesTheExponent()
        {
            // Math.Log is overloaded, so the two-argument form (value, base) is picked by its
            // parameter types; Pow and Sqrt are found by name alone.
            var log = typeof(Math).GetMethod("Log", new[] { typeof(double), typeof(double) });
            var pow = typeof(Math).GetMethod("Pow");
            var sqrt = typeof(Math).GetMethod("Sqrt");
            var options = EquateOptions.UnfoldPowerFunction | EquateOptions.DistributeSum;
            // log base x of x^y must reduce to y (x = 8, y = 2 gives 2), log base x of sqrt x to
            // 0.5, and log base 2 of x^2 at x = 8 to 2 * 3 = 6.
            var logXOfPower = Ee(Expression.Call(log, Expression.Call(pow, X, Y), X)).Equate(options);
            Assert.Equal(2.0, Eval(logXOfPower, 8, 2));
            var logXOfSqrt = Ee(Expression.Call(log, Expression.Call(sqrt, X), X)).Equate(options);
            Assert.Equal(0.5, Eval(logXOfSqrt, 8));
            var logTwoOfPower = Ee(Expression.Call(log, Expression.Call(pow, X, Expression.Constant(2.0)), Expression.Constant(2.0))).Equate(options);
            Assert.Equal(6.0, Eval(logTwoOfPower, 8), 12);
        }

        [Fact]
        public void HashCode_AndOrder_AreConsistent()
        {
            // An operator-built x + y and a parsed Add(x, y) must hash alike.
            var built = Ee(X) + Ee(Y);
            var parsed = Ee(Expression.Add(X, Y));
            Assert.Equal(built.GetHashCode(), parsed.GetHashCode());

            var leaf = Ee(X);
            var three = Ee(Expression.Add(Expression.Add(X, Y), X));
            // CompareTo must be antisymmetric and must separate a leaf from a sum; the longer sum
            // (x + y) + x orders after x + y.
            Assert.Equal(-Math.Sign(leaf.CompareTo(parsed)), Math.Sign(parsed.CompareTo(leaf)));
            Assert.NotEqual(0, parsed.CompareTo(leaf));
            Assert.True(parsed < three);
            Assert.True(three > parsed);
        }

        /// <summary>A number type built on the base classes, over a double.</summary>
        public sealed class Real : FunctionalCalculableOperator<Real>
        {
            /// <summary>
            /// Real defines only Ln, Exp, Sin and Acos itself, so the Sqrt, Log, Sinh, Tan, Cos,
            /// Atan, Asin and ^ results checked below come from the base class.
            /// </summary>
            public readonly double Value;
            public Real(double value) { this.Value = value; }
            public override Real Cast { get { return this; } }
            public override Real Add(Real value) { return new Real(this.Value + value.Value); }
            public override Real Multiply(Real value) { return new Real(this.Value * value.Value); }
            public override Real ToMinus() { return new Real(-this.Value); }
            /// <summary>
            /// Follows double division, so an inverse of zero gives infinity rather than throwing.
            /// </summary>
            public override Real ToInverse() { return new Real(1 / this.Value); }
            public override int CompareTo(Real other) { return this.Value.CompareTo(other.Value); }
            public override int GetHashCode() { return this.Value.GetHashCode(); }
            public override string ToString() { return this.Value.ToString(); }
            public override Real Ln() { return new Real(Math.Log(this.Value)); }
            public override Real Exp() { return new Real(Math.Exp(this.Value)); }
            public override Real Sin() { return new Real(Math.Sin(this.Value)); }
            public override Real Acos() { return new Real(Math.Acos(this.Value)); }
        }

        /// <summary>
        /// Supplies int and double constants and an integer equality test for Real; mixed operands
        /// such as three / 2 or three - 3 == 0 go through these.
        /// </summary>
        public sealed class RealInfo : OperationInfo<Real>
        {
            public override Real ConstInt(int value) { return new Real(value); }
            public override Real ConstReal(double value) { return new Real(value); }
            public override bool IsSameValue(Real value, int compareValue) { return value.Value == compareValue; }
        }

        // O9
        [Fact]
        public void NumberBaseClasses_GiveOperatorsAndFunctions()
        {
            // Registration is static and is repeated in each test, so neither test depends on the
            // run order.
            OperationInfo<Real>.InformationItemSet<RealInfo>();
            Real three = new Real(3);
            // 3 / 2 + 1 = 2.5, with the int operands turned into Real values through RealInfo.
            Assert.Equal(2.5, (three / 2 + 1).Value, 12);
            Assert.True(three - 3 == 0);
            Assert.True(three > 2);
            // ^ raises to a power: 3^2 = 9, compared to 9 places.
            Assert.Equal(9.0, (three ^ new Real(2)).Value, 9);
            Assert.Equal(Math.Sqrt(3), three.Sqrt().Value, 9);
            Assert.Equal(Math.Log(3, 2), three.Log(new Real(2)).Value, 12);
            Assert.Equal(Math.Sinh(0.5), new Real(0.5).Sinh().Value, 12);
            Assert.Equal(Math.Tan(0.5), new Real(0.5).Tan().Value, 12);
        }

        [Fact]
        public void NumberBaseClasses_TrigonometryOfNegativeValues()
        {
            OperationInfo<Real>.InformationItemSet<RealInfo>();
            // Covers negative and positive inputs; Asin is only checked inside [-1, 1], since
            // Math.Asin gives NaN outside it.
            foreach (var x in new[] { -2.0, -1.0, -0.5, 0.5, 1.0, 2.0 })
            {
                Assert.Equal(Math.Cos(x), new Real(x).Cos().Value, 12);
                Assert.Equal(Math.Atan(x), new Real(x).Atan().Value, 12);
                if (Math.Abs(x) <= 1) Assert.Equal(Math.Asin(x), new Real(x).Asin().Value, 12);
            }
        }
    }
}
