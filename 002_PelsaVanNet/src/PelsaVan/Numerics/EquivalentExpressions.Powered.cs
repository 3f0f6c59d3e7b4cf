/*
 * Represents a base raised to an exponent as one node of an EquivalentExpressions tree and carries
 * the rewrite rules that belong to powers. A power of a power multiplies the exponents. For
 * distribution, a product base and a sum exponent are split into separate power factors. Two
 * powers with equal bases, or a power times its bare base, are merged by adding exponents. Reduce
 * handles exponents and bases equal to 0 or 1, then rebuilds the node only when an operand
 * changed.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using PelsaVan.Linq.Expressions;

namespace PelsaVan.Numerics
{
    partial class EquivalentExpressions
    {
        /// <summary>
        /// Powered instances are created only by From, so a node never holds a null exponent; its
        /// expression may stay null until MakeExpression builds it from Base and Multiplier.
        /// </summary>
        internal sealed class Powered : EquivalentExpressions
        {
            private readonly EquivalentExpressions _base;
            /// <summary>
            /// The exponent, exposed under the name Multiplier; every rule below that adds or
            /// multiplies exponents works on this field.
            /// </summary>
            private readonly EquivalentExpressions _power;

            private Powered(EquivalentExpressions @base, EquivalentExpressions power, Expression ex) : base(ex)
            {
                this._base = @base;
                this._power = power;
            }

            internal EquivalentExpressions Base { get { return this._base; } }
            internal EquivalentExpressions Multiplier { get { return this._power; } }

            /// <summary>
            /// A null power makes From return the base itself rather than a node. When ex is given,
            /// it becomes the node's expression, so MakeExpression need not rebuild it.
            /// </summary>
            internal static EquivalentExpressions From(EquivalentExpressions @base, EquivalentExpressions power, Expression ex = null)
            {
                if(((object)power) == null){
                    return @base;
                }
                return new Powered(@base, power, ex);
            }




            internal sealed override Expression MakeExpressionCore()
            {
                // Both operands are built first, so nested nodes are materialised recursively
                // before Power joins them.
                return this.Base.MakeExpression().Power(this.Multiplier.MakeExpression());
            }

            public sealed override EquivalentExpressions ToMinus()
            {
                return base.ToMinus();
            }

            public sealed override EquivalentExpressions Add(EquivalentExpressions value)
            {
                return base.Add(value);
            }

            public sealed override EquivalentExpressions Multiply(EquivalentExpressions value)
            {
                return base.Multiply(value);
            }

            /// <summary>
            /// Raising a power to a further power multiplies the exponents instead of nesting
            /// nodes: (x^2)^3 becomes x^(2*3), and the exponent's Multiply builds 2*3 without
            /// evaluating it.
            /// </summary>
            public sealed override EquivalentExpressions Power(EquivalentExpressions power)
            {
                Checker.ArgumentNotNull(power);

                var right = From(Base, Multiplier.Multiply(power));
                return right;
            }




            public sealed override string ToString()
            {
                return "(^, " + this._base + ", " + this._power + ")";
            }




            internal sealed override EquivalentExpressions[] DistributeSumCore()
            {
                return base.DistributeSumCore();
            }

            internal sealed override EquivalentExpressions[] DistributeProductCore()
            {
                // The exponent is split into its sum terms and the base into its product factors.
                // (a*b)^(m+n) yields the four factors a^m, a^n, b^m and b^n, each made with Power,
                // so a factor that is itself a power gets its exponents multiplied.
                var power_sum = this.Multiplier.DistributeSumCore();
                var bases = this.Base.DistributeProductCore();
                // When neither side split and each came back as itself, the node returns itself,
                // so Equate can see by reference that nothing changed.
                if(bases.Length == 1 && ReferenceEquals(bases[0], this.Base) && power_sum.Length == 1 && ReferenceEquals(power_sum[0], this.Multiplier)){
                    return TypeInference.Array(this);
                }
                var result = bases.SelectMany(ee => power_sum.Select(pow => ee.Power(pow))).ToArray();
                return result;
            }




            internal sealed override EquivalentExpressions CompoundAddCore(Sum other, EquateOptions option)
            {
                // The operands are swapped, so Sum.CompoundAddSumCore tries to merge this power
                // into one of its terms.
                return other.CompoundAddCore(this, option);
            }

            internal sealed override EquivalentExpressions CompoundAddCore(Product other, EquateOptions option)
            {
                // Also swapped; Product's CompoundAddCore(Powered) answers with null.
                return other.CompoundAddCore(this, option);
            }

            internal sealed override EquivalentExpressions CompoundAddCore(Powered other, EquateOptions option)
            {
                // Two powers are never added into one node here; null makes AddOrCompound fall
                // back to a plain Add.
                return null;
            }

            internal sealed override EquivalentExpressions CompoundMulCore(Sum other, EquateOptions option)
            {
                // Swapped to Sum, whose CompoundMulCore(Powered) calls CompoundMulPowerCore on
                // this node.
                return other.CompoundMulCore(this, option);
            }

            internal sealed override EquivalentExpressions CompoundMulCore(Product other, EquateOptions option)
            {
                // Swapped to Product, which offers this power to each of its factors in turn.
                return other.CompoundMulCore(this, option);
            }

            internal sealed override EquivalentExpressions CompoundMulCore(Powered other, EquateOptions option)
            {
                // Equal bases merge by adding exponents, and each step still tries to compound:
                // x^2 * x^3 gives x^(2+3), and with ReduceConstAdd the 2+3 folds to 5 before
                // PowOrCompound runs.
                if(this.Base.Equals(other.Base)){
                    var right = this.Base.PowOrCompound(this.Multiplier.AddOrCompound(other.Multiplier, option), option);
                    return right;
                }

                return null;
            }

            /// <summary>
            /// Handles this power times its own base. Under CompoundProductToPower, x^m * x becomes
            /// x^(m+1), and the 1 takes the other operand's type.
            /// </summary>
            internal EquivalentExpressions CompoundMulPowerCore(EquivalentExpressions other, EquateOptions option)
            {
                if((option & EquateOptions.CompoundProductToPower) != 0 && this.Base.Equals(other)){
                    var right = this.Base.PowOrCompound(this.Multiplier.AddOrCompound(other.MakeConst(1), option), option);
                    return right;
                }

                return null;
            }



            /// <summary>
            /// Acts only under Reduce01 and tests in a fixed order: exponent 0 gives 1, exponent 1
            /// gives the base, base 0 stays 0, and base 1 gives 1. Because the exponent is tested
            /// first, 0^0 yields 1. Null means no rule applied.
            /// </summary>
            internal static EquivalentExpressions ReduceCore(EquivalentExpressions @base, EquivalentExpressions power, EquateOptions option)
            {
                if((option & EquateOptions.Reduce01) != 0){
                    if(power.IsSameValue(0)){
                        return @base.MakeConst(1);
                    }
                    if(power.IsSameValue(1)){
                        return @base;
                    }
                    if(@base.IsSameValue(0)){
                        return @base;
                    }
                    if(@base.IsSameValue(1)){
                        return power.MakeConst(1);
                    }
                }
                return null;
            }

            internal sealed override EquivalentExpressions Reduce(EquateOptions option)
            {
                // Both operands are reduced before the trivial cases are tested, so an exponent
                // that only becomes 1 after reduction is still caught.
                var ee1 = this.Base.Reduce(option);
                var ee2 = this.Multiplier.Reduce(option);
                var ee = ReduceCore(ee1, ee2, option);
                if(((object)ee) != null){
                    return ee;
                }

                // The node is kept when both operands come back as the same objects. Otherwise it
                // is rebuilt through ee1.Power, which multiplies exponents when the reduced base
                // is itself a power.
                var right = ReferenceEquals(this.Base, ee1) && ReferenceEquals(this.Multiplier, ee2) ? this : ee1.Power(ee2);
                return right;
            }
        }
    }
}
