/*
 * Holds an ordered list of terms standing for their sum, together with the sum-specific rewrite
 * rules. FromList is the only way a node is created: it splices in nested sums, returns a single
 * term bare and turns an empty list into the constant 0. Add concatenates term lists, ToMinus
 * negates term by term, and DistributeSumCore lists the expansion terms of every term. Adding a
 * product or power offers it to each term in turn, while adding two sums merges their lists and
 * drops zeros.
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
        internal sealed class Sum : EquivalentExpressions
        {
            /// <summary>
            /// Terms in order. The list never holds another Sum, since every Sum is created by
            /// FromList from terms that are already flat.
            /// </summary>
            private readonly ReadOnlyCollection<EquivalentExpressions> _sum;

            private Sum(ReadOnlyCollection<EquivalentExpressions> inners, Expression ex) : base(ex)
            {
                this._sum = inners;
            }




            internal ReadOnlyCollection<EquivalentExpressions> SumList
            {
                get { return this._sum; }
            }

            /// <summary>
            /// Null input gives null, so ReduceCore can signal "nothing changed" through this call.
            /// An empty list gives the constant 0, typed by ex, else by calling type, else int.
            /// type is a function, so ReduceCore's MakeExpression call runs only when the list is
            /// empty.
            /// </summary>
            internal static EquivalentExpressions FromList(IEnumerable<EquivalentExpressions> inners, Expression ex = null, Func<Type> type = null)
            {
                if(inners == null){
                    return null;
                }

                var exs = new ReadOnlyCollection<EquivalentExpressions>(inners.Where().SelectMany(InnerExpand).ToArray());

                if(exs.Count >= 2){
                    return new Sum(exs, ex);

                } else if(exs.Count == 1){
                    return exs[0];

                } else{
                    var zero = 0;
                    var t = TypeInference.Cash(ex).IfNotNull(e => e.Type, (Type)null) ?? TypeInference.Cash(type).IfNotNull(f => f(), (Type)null) ?? typeof(int);
                    return EquivalentExpressions.MakeConst(zero, t);
                }
            }

            private static IEnumerable<EquivalentExpressions> InnerExpand(EquivalentExpressions inner)
            {
                if(inner is Sum sum){
                    foreach(var ee in sum.SumList)
                        yield return ee;

                } else{
                    yield return inner;
                }
            }




            internal sealed override Expression MakeExpressionCore()
            {
                // Folds the terms left to right with Expression2.Add, so (a, b, c) builds (a+b)+c.
                return this.SumList.Select(inner => inner.MakeExpression()).Aggregate(Expression2.Add);
            }

            public sealed override EquivalentExpressions ToMinus()
            {
                // Negates term by term through each term's own ToMinus: a + b becomes (-1*a) +
                // (-1*b).
                return FromList(this.SumList.Select(ex => ex.ToMinus()), null);
            }

            public sealed override EquivalentExpressions Add(EquivalentExpressions value)
            {
                Checker.ArgumentNotNull(value);

                // A sum plus a sum concatenates both term lists; any other value becomes one more
                // term.
                return TypeInference.TypeSwitch(TypeInference.Cash(value))
                    .Case<EquivalentExpressions.Sum, EquivalentExpressions>(sum => FromList(this.SumList.Concat(sum.SumList), null))
                    .Default(() => FromList(this.SumList.ConcatItem(value), null));
            }

            public sealed override EquivalentExpressions Multiply(EquivalentExpressions value)
            {
                return base.Multiply(value);
            }

            public sealed override EquivalentExpressions Power(EquivalentExpressions power)
            {
                return base.Power(power);
            }




            public sealed override string ToString()
            {
                return "(+, " + this._sum.ToStrings().ToSingleString(", ") + ")";
            }




            internal sealed override EquivalentExpressions[] DistributeSumCore()
            {
                // A term that multiplies out adds several entries in place, keeping the order of
                // the terms.
                return this.SumList.SelectMany(ex => ex.DistributeSumCore()).ToArray();
            }

            internal sealed override EquivalentExpressions[] DistributeProductCore()
            {
                // A sum is not split into factors; it stays one entry.
                return base.DistributeProductCore();
            }




            internal sealed override EquivalentExpressions CompoundAddCore(Sum other, EquateOptions option)
            {
                // Two sums merge by concatenating their terms, but ReduceCore returns a node only
                // when it dropped a zero term under Reduce01. Otherwise null sends AddOrCompound
                // to a plain Add, which concatenates the same way.
                return ReduceCore(this.SumList.Concat(other.SumList), option);
            }

            internal sealed override EquivalentExpressions CompoundAddCore(Product other, EquateOptions option)
            {
                return CompoundAddSumCore(other, option);
            }

            internal sealed override EquivalentExpressions CompoundAddCore(Powered other, EquateOptions option)
            {
                return CompoundAddSumCore(other, option);
            }

            internal EquivalentExpressions CompoundAddSumCore(EquivalentExpressions other, EquateOptions option)
            {
                // Offers other to each term in turn and replaces the first term that takes it.
                // Adding x to x + y under CompoundSumToMultiply turns the first x into 2*x, giving
                // 2*x + y; 1+1 folds to 2 only with ReduceConstAdd. Null when no term takes it.
                return FromList(GetExchangedList(this.SumList, ee => ee.CompoundAdd(other, option)), null);
            }

            internal sealed override EquivalentExpressions CompoundMulCore(Sum other, EquateOptions option)
            {
                // Two sums are not merged by multiplication here; null leaves them as a plain
                // product.
                return null;
            }

            internal sealed override EquivalentExpressions CompoundMulCore(Product other, EquateOptions option)
            {
                // Swapped, so the product offers this sum to each of its factors.
                return other.CompoundMulProductCore(this, option);
            }

            internal sealed override EquivalentExpressions CompoundMulCore(Powered other, EquateOptions option)
            {
                // Swapped to the power, which merges only when its base equals this sum.
                return other.CompoundMulPowerCore(this, option);
            }



            internal EquivalentExpressions ReduceCore(IEnumerable<EquivalentExpressions> list, EquateOptions option)
            {
                // Under Reduce01, zero terms are dropped. When none is dropped, GetReducedList
                // gives null, and FromList(null) passes that on.
                var reduced = GetReducedList(list, ee => ((option & EquateOptions.Reduce01) != 0) && ee.IsSameValue(0));
                return FromList(reduced, null, () => MakeExpression().Type);
            }

            internal sealed override EquivalentExpressions Reduce(EquateOptions option)
            {
                // Reduces each term, then lets ReduceCore drop zeros; a null from either step
                // keeps this node.
                return ReduceCore(GetReducedList(this.SumList, option), option) ?? this;
            }
        }
    }
}
