/*
 * Holds an ordered list of factors standing for their product, together with the product-specific
 * rewrite rules. FromList is the only way a node is created: it splices in nested products,
 * returns a single factor bare and turns an empty list into the constant 1. Multiply concatenates
 * factor lists, DistributeSumCore multiplies out sums among the factors, and DistributeProductCore
 * flattens every factor's own split. Adding two products pulls out their common factors,
 * multiplying two products merges their lists and drops ones, and a product meeting a power offers
 * it to each factor in turn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

using PelsaVan.Linq.Expressions;
using PelsaVan.Reflection;

namespace PelsaVan.Numerics
{
    partial class EquivalentExpressions
    {
        internal sealed class Product : EquivalentExpressions
        {
            /// <summary>
            /// Factors in order. The list never holds another Product, because FromList splices in
            /// nested lists and every Product is created there from factors that are already flat.
            /// </summary>
            private readonly ReadOnlyCollection<EquivalentExpressions> _prod;

            private Product(IEnumerable<EquivalentExpressions> inners, Expression ex) : base(ex)
            {
                this._prod = new ReadOnlyCollection<EquivalentExpressions>(inners.ToArrayCast());
            }




            internal ReadOnlyCollection<EquivalentExpressions> ProductList
            {
                get { return this._prod; }
            }

            /// <summary>
            /// Null input gives null, which the ReduceCore callers pass on as "nothing changed".
            /// FromList([a, b*c]) gives the node (a, b, c), and FromList([a]) gives a itself. An
            /// empty list gives the constant 1, typed by type, else by ex, else int.
            /// </summary>
            internal static EquivalentExpressions FromList(IEnumerable<EquivalentExpressions> inners, Expression ex = null, Type type = null)
            {
                if(inners == null){
                    return null;
                }

                var exs = new ReadOnlyCollection<EquivalentExpressions>(inners.Where().SelectMany(InnerExpand).ToArrayCast());

                if(exs.Count >= 2){
                    return new Product(exs, ex);

                } else if(exs.Count == 1){
                    return exs[0];

                } else{
                    var one = 1;
                    var t = type ?? TypeInference.Cash(ex).IfNotNull(e => e.Type, (Type)null) ?? typeof(int);
                    return EquivalentExpressions.MakeConst(one, t);
                }
            }

            private static IEnumerable<EquivalentExpressions> InnerExpand(EquivalentExpressions inner)
            {
                if(inner is Product prod){
                    foreach(var ee in prod.ProductList)
                        yield return ee;

                } else{
                    yield return inner;
                }
            }




            internal sealed override Expression MakeExpressionCore()
            {
                // Folds the factors left to right, so (a, b, c) builds (a*b)*c.
                return this.ProductList.Select(inner => inner.MakeExpression()).Aggregate(Expression2.Multiply);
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
                Checker.ArgumentNotNull(value);

                // A product times a product concatenates both lists. Any other value is appended
                // as one more factor, and FromList then rewraps the result.
                return TypeInference.TypeSwitch(TypeInference.Cash(value))
                    .Case<EquivalentExpressions.Product, EquivalentExpressions>(prod => FromList(this.ProductList.Concat(prod.ProductList), null))
                    .Default(() => FromList(this.ProductList.ConcatItem(value), null));
            }

            public sealed override EquivalentExpressions Power(EquivalentExpressions power)
            {
                return base.Power(power);
            }




            public sealed override string ToString()
            {
                return "(*, " + this._prod.ToStrings().ToSingleString(", ") + ")";
            }




            internal sealed override EquivalentExpressions[] DistributeSumCore()
            {
                // Each factor contributes the list of terms it expands into; ZipCross combines
                // these lists into factor combinations, and each combination is rebuilt as one
                // product term.
                var product = this.ProductList.Select(ex => ex.DistributeSumCore()).ZipCross().Select(prod => prod.ToArrayCast()).ToArray();
                // At most one combination means no factor split into terms, so the node returns
                // itself for Equate's reference check.
                if(product.Length <= 1){
                    return TypeInference.Array(this);
                }

                var result = product.Select(prod => FromList(prod, null)).ToArray();
                return result;
            }

            internal sealed override EquivalentExpressions[] DistributeProductCore()
            {
                // Splitting a product concatenates each factor's own split: a * (b*c)^n gives a,
                // b^n and c^n.
                var mul = this.ProductList.SelectMany(ex => ex.DistributeProductCore()).ToArray();
                return mul;
            }



            internal sealed override EquivalentExpressions CompoundAddCore(Sum other, EquateOptions option)
            {
                // Swapped, so the Sum tries to merge this product into one of its terms.
                return other.CompoundAddCore(this, option);
            }

            internal sealed override EquivalentExpressions CompoundAddCore(Product other, EquateOptions option)
            {
                // Factors out what both products share. Each factor of this product is looked up
                // among other's remaining factors with IndexOf, and a matched factor is removed,
                // so each factor is used only once. For x*x*y + x*z the lists become common (x),
                // rest (x, y) and dup (z), giving x*(x*y + z).
                if((option & EquateOptions.CompoundSumToMultiply) != 0){
                    var dup = other.ProductList.ToList();
                    var rest = new Queue<EquivalentExpressions>();
                    var cons = new Queue<EquivalentExpressions>();

                    foreach(var ex in this.ProductList){
                        var ind = dup.IndexOf(ex);
                        if(ind >= 0){
                            cons.Enqueue(dup[ind]);
                            dup.RemoveAt(ind);
                        } else{
                            rest.Enqueue(ex);
                        }
                    }

                    // Without a shared factor the method returns null. If one side has no
                    // leftovers, FromList turns its empty list into the constant 1 (typed int,
                    // since no type is passed), so a*b + a*b*c becomes (a*b)*(1 + c).
                    if(cons.Count > 0){
                        return FromList(cons).MulOrCompound(FromList(rest).AddOrCompound(FromList(dup), option), option);
                    }
                }

                return null;
            }

            internal sealed override EquivalentExpressions CompoundAddCore(Powered other, EquateOptions option)
            {
                // A product and a power are not added into one node.
                return null;
            }

            internal sealed override EquivalentExpressions CompoundMulCore(Sum other, EquateOptions option)
            {
                // Swapped to Sum, which hands it back to CompoundMulProductCore on this product.
                return other.CompoundMulCore(this, option);
            }

            internal sealed override EquivalentExpressions CompoundMulCore(Product other, EquateOptions option)
            {
                // The factor lists are concatenated, but ReduceCore returns a node only when it
                // removed at least one factor equal to 1. Otherwise null lets MulOrCompound fall
                // back to Multiply, which concatenates the same way.
                return ReduceCore(this.ProductList.Concat(other.ProductList), option);
            }

            internal sealed override EquivalentExpressions CompoundMulCore(Powered other, EquateOptions option)
            {
                return CompoundMulProductCore(other, option);
            }

            internal EquivalentExpressions CompoundMulProductCore(EquivalentExpressions other, EquateOptions option)
            {
                // Offers other to each factor in turn and replaces the first factor that accepts
                // it. Under CompoundProductToPower, x*y times x^2 becomes x^(2+1) * y. Null when
                // no factor accepts.
                return FromList(GetExchangedList(this.ProductList, ee => ee.CompoundMul(other, option)), null);
            }




            internal EquivalentExpressions ReduceCore(IEnumerable<EquivalentExpressions> list, EquateOptions option)
            {
                // Under Reduce01, factors equal to 1 are marked for removal; a null result means
                // none was, and the caller keeps its own outcome.
                var reduced_enumerable = GetReducedList(list, ee => ((option & EquateOptions.Reduce01) != 0) && ee.IsSameValue(1));
                if(reduced_enumerable == null){
                    return null;
                }
                var reduced = reduced_enumerable.ToArray();

                if((option & EquateOptions.Reduce01) != 0){
                    // A zero factor turns the whole product into the constant 0 in this product's
                    // type; this check runs only after some factor equal to 1 has been removed.
                    if(reduced.Any(ee => ee.IsSameValue(0))){
                        var zero = this.MakeConst(0);
                        return zero;
                    }
                }

                // If every factor was 1, the list is empty, and FromList receives this product's
                // expression type so that the resulting 1 keeps it.
                var result = FromList(reduced, null, reduced.Length == 0 ? MakeExpression().Type : null);
                return result;
            }

            internal sealed override EquivalentExpressions Reduce(EquateOptions option)
            {
                // Reduces every factor, then lets ReduceCore drop ones; a null from either step
                // keeps this node.
                return ReduceCore(GetReducedList(this.ProductList, option), option) ?? this;
            }
        }
    }
}
