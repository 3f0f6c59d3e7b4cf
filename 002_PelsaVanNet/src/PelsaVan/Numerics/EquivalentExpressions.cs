/*
 * Models a numeric expression as a tree. Plain leaves wrap a System.Linq.Expressions node, while
 * the nested Sum, Product and Powered types hold their operands and build their expression lazily.
 * FromExpression turns an expression tree into this form, and the arithmetic, bitwise and function
 * members build new nodes. Equate rewrites a tree towards a normal form chosen by EquateOptions
 * flags: it reduces, then distributes sums or products, then sorts operands with CompareTo and
 * folds them through AddOrCompound, MulOrCompound and PowOrCompound. Each Compound method returns
 * null when no rule applies, and the OrCompound wrappers then fall back to a plain Add, Multiply
 * or Power.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using PelsaVan.Linq.Expressions;
using PelsaVan.Reflection;

namespace PelsaVan.Numerics
{
    public partial class EquivalentExpressions : FunctionalCalculableOperator<EquivalentExpressions>, IInteger<EquivalentExpressions>, IBitValue<EquivalentExpressions>, INumeric<EquivalentExpressions>
    {
        /// <summary>
        /// For a plain leaf, this is the expression the node stands for, checked in the
        /// constructor. For Sum, Product and Powered it may start null and is filled and cached by
        /// MakeExpression on first use.
        /// </summary>
        private Expression _ex;


        #region

        /// <summary>
        /// Only the plain type checks its expression; the nested types pass null when they are
        /// built from operands alone.
        /// </summary>
        private EquivalentExpressions(Expression ex)
        {
            if(IsBaseType){
                Checker.ArgumentNotNull(ex);
            }
            this._ex = ex;
        }

        /// <summary>
        /// Converts a tree by its fundamental function: sums, differences and negations become Sum
        /// nodes, products and quotients Product nodes, and powers Powered nodes. Any other node,
        /// calls included, stays a single leaf. The original ex is kept as the new node's
        /// expression.
        /// </summary>
        public static EquivalentExpressions FromExpression(Expression ex)
        {
            Checker.NotNull(ex);

            var funcs = ex.GetInnerExpressions().Where();

            switch(ex.ToFundamentalFunction()){

            case FundamentalFunction.UnaryPlus:
                {
                    // A single operand of unary plus is wrapped as a leaf as it stands, without
                    // converting its inner structure; several operands become a Sum.
                    var list = funcs.ToArray();
                    if(list.Length == 1){
                        return new EquivalentExpressions(funcs.Single());
                    }

                    return Sum.FromList(list.Select(FromExpression), ex);
                }

            case FundamentalFunction.Negate:
                {
                    var list = funcs.ToArray();
                    if(list.Length == 1){
                        // A single negated operand is wrapped as a leaf and then negated, which
                        // gives the Product (-1)*a.
                        return new EquivalentExpressions(funcs.Single()).ToMinus();
                    }

                    return Sum.FromList(list.Select(FromExpression).Select(ee => ee.ToMinus()), ex);
                }

            case FundamentalFunction.Add:
                return Sum.FromList(funcs.Select(FromExpression), ex);

            case FundamentalFunction.Subtract:
                // Every operand after the first is negated, so a - b - c becomes a + (-1*b) +
                // (-1*c).
                return Sum.FromList(funcs.Select(FromExpression).Select((ee, i) => i == 0 ? ee : ee.ToMinus()), ex);

            case FundamentalFunction.Multiply:
                return Product.FromList(funcs.Select(FromExpression), ex);

            case FundamentalFunction.Divide:
                // Every operand after the first is raised to -1 in its own type, so a / b becomes
                // a * b^-1. A divisor that is already a power has its exponent multiplied by -1.
                return Product.FromList(funcs.Select(FromExpression).Select((ee, i) => i == 0 ? ee : ee.Power(ee.MakeConst(-1))), ex);

            case FundamentalFunction.Power:
                {
                    var pow = funcs.Select(FromExpression).ToArray();
                    // Only the first two operands are used, as base and exponent.
                    return Powered.From(pow.First(), pow.ElementAt(1), ex);
                }

            default:
                return new EquivalentExpressions(ex);
            }
        }

        public Expression MakeExpression()
        {
            // Builds the expression from the node's parts once and caches it in _ex. For nodes
            // made from operands, the Expression property stays null until this has run.
            this._ex = this._ex ?? MakeExpressionCore();

            return this._ex;
        }

        internal virtual Expression MakeExpressionCore()
        {
            return this._ex;
        }

        public Expression Expression { get { return this._ex; } }

        /// <summary>
        /// Looks only at the stored _ex, so a node whose expression is not built yet, or is not a
        /// constant node, never matches. The expression lambda picks OperationInfo.IsSameValue,
        /// which is then invoked for the constant's own type with dd and value as the real
        /// arguments.
        /// </summary>
        internal bool IsSameValue(int value)
        {
            if(this._ex != null && this._ex.NodeType == ExpressionType.Constant){
                var dd = this._ex.ToValue();
                Expression<Func<bool>> le = () => OperationInfo.IsSameValue<double>(0, value);
                return ModuleInfo.InvokeStaticMethod<bool>(le, this._ex.Type, dd, value);
            }
            return false;
        }

        /// <summary>
        /// True only for plain leaves, not for the nested Sum, Product or Powered types.
        /// </summary>
        private bool IsBaseType
        {
            get { return GetType() == typeof(EquivalentExpressions); }
        }

        /// <summary>
        /// Compares two operand lists pairwise and returns the first nonzero result, or 0 when
        /// every pair ties. Both lists are padded with nulls, and pairs are taken only while at
        /// least one side still has an element, so a shorter list meets nulls.
        /// </summary>
        private static int Compare(IEnumerable<EquivalentExpressions> one, IEnumerable<EquivalentExpressions> other)
        {
            one = one.Concat(TypeInference.Null<EquivalentExpressions>().Repeat(-1));
            other = other.Concat(TypeInference.Null<EquivalentExpressions>().Repeat(-1));

            // A null on the key side gives -1; a null on the other side reaches CompareTo(null),
            // which returns 1.
            int compare_result = (from pair in other.ZipKey(one).TakeWhile(pair => ((object)pair.Key) != null || ((object)pair.Value) != null)
                                  select ((object)pair.Key) == null ? -1 : pair.Key.CompareTo(pair.Value))
                                 .SkipWhile(result => result == 0)
                                 .FirstOrDefault();

            return compare_result;
        }

        private int CompareTo(EquivalentExpressions other, EquateOptions option)
        {
            // Any node sorts after null.
            if(((object)other) == null){
                return 1;
            }

            // Orders kinds as plain leaves, then sums, then products, then powers. For example,
            // Sum against Product gives -1, Product against Sum gives 1, and a leaf against any
            // nested kind gives -1. Nodes of the same kind compare their operand lists, powers as
            // (base, exponent) pairs, and two leaves by Expression2.Compare on their expressions.
            int result = TypeInference.TypeSwitch(TypeInference.Cash(this), 0)
                .Case<Sum>(left => TypeInference.TypeSwitch(TypeInference.Cash(other), 1)
                                .Case<Sum>(right => Compare(left.SumList, right.SumList))
                                .Case<Product>(right => -1)
                                .Case<Powered>(right => -1)
                                .Result)
                .Case<Product>(left => TypeInference.TypeSwitch(TypeInference.Cash(other), 1)
                                .Case<Product>(right => Compare(left.ProductList, right.ProductList))
                                .Case<Powered>(right => -1)
                                .Result)
                .Case<Powered>(left => TypeInference.TypeSwitch(TypeInference.Cash(other), 1)
                                .Case<Powered>(right => Compare(TypeInference.Array(left.Base, left.Multiplier), TypeInference.Array(right.Base, right.Multiplier)))
                                .Result)
                .Default(() => (other.IsBaseType ? Expression2.Compare(MakeExpression(), other.MakeExpression()) : -1));

            // DecendByComplex negates every result, so powers come first and leaves last.
            return (option & EquateOptions.DecendByComplex) == 0 ? result : -result;
        }


        internal static EquivalentExpressions MakeConst(int value, Type type)
        {
            return new EquivalentExpressions(Expression2.ExpressionConst(type, value));
        }

        internal static EquivalentExpressions MakeConst(double value, Type type)
        {
            return new EquivalentExpressions(Expression2.ExpressionConst(type, value));
        }

        internal static EquivalentExpressions MakeE(Type type)
        {
            return new EquivalentExpressions(Expression2.ExpressionE(type));
        }

        /// <summary>
        /// These instance shortcuts build constants, and e, in the type of this node's expression,
        /// building that expression if needed, so merged results keep the operand's numeric type.
        /// </summary>
        private EquivalentExpressions MakeConst(int value)
        {
            return MakeConst(value, MakeExpression().Type);
        }

        private EquivalentExpressions MakeConst(double value)
        {
            return MakeConst(value, MakeExpression().Type);
        }

        private EquivalentExpressions MakeE()
        {
            return MakeE(MakeExpression().Type);
        }






        /// <summary>
        /// Mixes only the runtime types of the decomposed nodes, as hash = hash * 31 + type hash,
        /// with null nodes counting 0. Constants or parameters of one type therefore contribute the
        /// same amount whatever their values.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return MakeExpression().Decompose().Aggregate(0, (hash, node) => hash * 31 + (node == null ? 0 : node.Type.GetHashCode()));
        }

        public override string ToString()
        {
            return this._ex.ToFormulationText();
        }

        #endregion

        #region

        public sealed override EquivalentExpressions Cast
        {
            get { return this; }
        }

        public sealed override int CompareTo(EquivalentExpressions other)
        {
            return CompareTo(other, EquateOptions.None);
        }

        /// <summary>
        /// Equality is decided on the built expression trees through Expression2.Equals, not on the
        /// node kinds; either tree is built first if needed.
        /// </summary>
        public sealed override bool Equals(EquivalentExpressions other)
        {
            if(((object)other) == null){
                return false;
            }

            var ex1 = MakeExpression();
            var ex2 = other.MakeExpression();

            return Expression2.Equals(ex1, ex2);
        }






        public override EquivalentExpressions Add(EquivalentExpressions value)
        {
            if(GetType() == typeof(Sum)){
                return value.Add(this);
            }

            Checker.ArgumentNotNull(value);

            // Two operands become a two-term Sum; FromList splices in value's terms when value is
            // a Sum.
            return Sum.FromList(TypeInference.Array(this, value), null);
        }

        public override EquivalentExpressions Multiply(EquivalentExpressions value)
        {
            if(GetType() == typeof(Product)){
                return value.Multiply(this);
            }

            Checker.ArgumentNotNull(value);

            // Two operands become a two-factor Product; FromList splices in value's factors when
            // value is a Product.
            return Product.FromList(TypeInference.Array(this, value), null);
        }

        public override EquivalentExpressions ToMinus()
        {
            // Negation is represented as multiplication by a constant -1 of this node's type.
            return this.MakeConst(-1).Multiply(this);
        }

        public sealed override EquivalentExpressions ToInverse()
        {
            // Inversion is represented as the power -1, so x^2 becomes x^(2*-1) through
            // Powered.Power.
            return Power(this.MakeConst(-1));
        }

        public override EquivalentExpressions Power(EquivalentExpressions power)
        {
            Checker.ArgumentNotNull(power);

            return Powered.From(this, power, null);
        }




        public EquivalentExpressions Increment()
        {
            // Increment and Decrement add a constant 1 or -1 of the node's type, which yields a
            // Sum node rather than a computed value.
            return Add(this.MakeConst(1));
        }

        public EquivalentExpressions Decrement()
        {
            return Add(this.MakeConst(-1));
        }

        /// <summary>
        /// A positive count builds a left shift; a negative count builds a right shift by its
        /// absolute value, so Shift(-3) gives x &gt;&gt; 3. A count of 0 returns the node itself.
        /// The operator methods are looked up for the operand's type.
        /// </summary>
        public EquivalentExpressions Shift(int shift)
        {
            if(shift == 0){
                return this;
            }

            var tx1 = this.MakeExpression();
            var tx2 = Expression.Constant(shift);
            return shift > 0 ? new EquivalentExpressions(Expression.LeftShift(tx1, tx2, OperationInfo.Method.LeftShift(tx1.Type))) :
                               new EquivalentExpressions(Expression.RightShift(tx1, Expression.Constant(-shift), OperationInfo.Method.RightShift(tx1.Type)));
        }

        /// <summary>
        /// Mod and the bitwise members below wrap a new expression node as a plain leaf, with the
        /// operator method looked up for the left operand's type; Equate never looks inside these
        /// leaves except through Reduce.
        /// </summary>
        public EquivalentExpressions Mod(EquivalentExpressions value)
        {
            Checker.ArgumentNotNull(value);

            var tx1 = MakeExpression();
            var tx2 = value.MakeExpression();
            return new EquivalentExpressions(Expression.Modulo(tx1, tx2, OperationInfo.Method.Modulo(tx1.Type)));
        }

        public EquivalentExpressions And(EquivalentExpressions value)
        {
            Checker.ArgumentNotNull(value);

            var tx1 = MakeExpression();
            var tx2 = value.MakeExpression();
            return new EquivalentExpressions(Expression.And(tx1, tx2, OperationInfo.Method.And(tx1.Type)));
        }

        public EquivalentExpressions Or(EquivalentExpressions value)
        {
            Checker.ArgumentNotNull(value);

            var tx1 = MakeExpression();
            var tx2 = value.MakeExpression();
            return new EquivalentExpressions(Expression.Or(tx1, tx2, OperationInfo.Method.Or(tx1.Type)));
        }

        public EquivalentExpressions Xor(EquivalentExpressions value)
        {
            Checker.ArgumentNotNull(value);

            var tx1 = MakeExpression();
            var tx2 = value.MakeExpression();
            return new EquivalentExpressions(Expression.ExclusiveOr(tx1, tx2, OperationInfo.Method.ExclusiveOr(tx1.Type)));
        }

        public EquivalentExpressions Not()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Not(tx, OperationInfo.Method.Not(tx.Type)));
        }

        public EquivalentExpressions OnesComplement()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.OnesComplement(tx, OperationInfo.Method.OnesComplement(tx.Type)));
        }



        #endregion

        #region

        /// <summary>
        /// Log and the elementary functions below likewise become plain leaves around a method call
        /// chosen for the operand type.
        /// </summary>
        public sealed override EquivalentExpressions Log(EquivalentExpressions newBase)
        {
            Checker.ArgumentNotNull(newBase);

            var tx1 = MakeExpression();
            var tx2 = newBase.MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Log(tx1.Type), tx1, tx2));
        }

        public sealed override EquivalentExpressions Ln()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Ln(tx.Type), tx));
        }

        public sealed override EquivalentExpressions Exp()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Exp(tx.Type), tx));
        }

        public sealed override EquivalentExpressions Sqrt()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Sqrt(tx.Type), tx));
        }

        #endregion

        #region

        public sealed override EquivalentExpressions Sin()
        {
            return new EquivalentExpressions(MakeExpression().Sin());
        }

        public sealed override EquivalentExpressions Cos()
        {
            return new EquivalentExpressions(MakeExpression().Cos());
        }

        public sealed override EquivalentExpressions Tan()
        {
            return new EquivalentExpressions(MakeExpression().Tan());
        }

        public sealed override EquivalentExpressions Acos()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Acos(tx.Type), tx));
        }

        public sealed override EquivalentExpressions Asin()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Asin(tx.Type), tx));
        }

        public sealed override EquivalentExpressions Atan()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Atan(tx.Type), tx));
        }

        public sealed override EquivalentExpressions Sinh()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Sinh(tx.Type), tx));
        }

        public sealed override EquivalentExpressions Cosh()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Cosh(tx.Type), tx));
        }

        public sealed override EquivalentExpressions Tanh()
        {
            var tx = MakeExpression();
            return new EquivalentExpressions(Expression.Call(OperationInfo.Method.Tanh(tx.Type), tx));
        }

        #endregion

        #region

        /// <summary>
        /// Reduces first, then normalises the result with EquateCore. Each step depends on flags in
        /// option, so with EquateOptions.None the node comes back unchanged.
        /// </summary>
        public EquivalentExpressions Equate(EquateOptions option)
        {
            var ee = Reduce(option);
            return ee.EquateCore(option);
        }

        /// <summary>
        /// Makes two passes, one with the sum rules and one with the product rules, and returns
        /// from the first pass that produces a result.
        /// </summary>
        private EquivalentExpressions EquateCore(EquateOptions option)
        {
            foreach(var flag in Enumerable.Range(0, 2)){
                // The test is (flag == 1) XOR PriorCompoundingToPower. Without that flag, pass 0
                // runs the product branch and pass 1 the sum branch; with it, the order is
                // reversed.
                if(!(flag == 0) ^ !((option & EquateOptions.PriorCompoundingToPower) == 0)){

                    if((option & EquateOptions.DistributeSum) != 0){
                        // Expands into sum terms, unfolds function leaves into powers when
                        // UnfoldPowerFunction is set, and equates each term again. A term that is
                        // this very node is not equated again, which stops the recursion from
                        // restarting on itself.
                        var distr = DistributeSumCore();
                        var list = distr.Select(ee => TypeInference.Cash(ee.UnfoldPowerFunction(option))
                                                   .Convert(et => ReferenceEquals(this, et) ? et : et.Equate(option))).ToArray();

                        // Several terms are sorted and merged by CompoundSum, and a single
                        // different term replaces this node. Otherwise nothing changed, and the
                        // other pass is tried.
                        if(list.Length > 1){
                            var comp = CompoundSum(list, option);
                            return comp;
                        } else if(list.Length == 1 && !ReferenceEquals(this, list[0])){
                            return list[0];
                        } else{
                            continue;
                        }

                    } else if((option & EquateOptions.CompoundSumToMultiply) != 0){
                        // Without distribution, only a Sum is compounded. The pass returns at once
                        // even when this is not a Sum, so the other pass is skipped.
                        var comp = TypeInference.TypeSwitch(TypeInference.Cash(this), this)
                                        .Case<Sum>(sum => CompoundSum(sum.SumList, option))
                                        .Result;
                        return comp;
                    }

                } else{

                    // Mirrors the sum branch, using DistributeProductCore, CompoundProduct and the
                    // product flags.
                    if((option & EquateOptions.DistributeProduct) != 0){
                        var distr = DistributeProductCore();
                        var list = distr.Select(ee => TypeInference.Cash(ee.UnfoldPowerFunction(option))
                                                   .Convert(et => ReferenceEquals(this, et) ? et : et.Equate(option))).ToArray();

                        if(list.Length > 1){
                            var comp = CompoundProduct(list, option);
                            return comp;
                        } else if(list.Length == 1 && !ReferenceEquals(this, list[0])){
                            return list[0];
                        } else{
                            continue;
                        }

                    } else if((option & EquateOptions.CompoundProductToPower) != 0){
                        var comp = TypeInference.TypeSwitch(TypeInference.Cash(this), this)
                                        .Case<Product>(prod => CompoundProduct(prod.ProductList, option))
                                        .Result;
                        return comp;
                    }

                }
            }

            return this;
        }






        private EquivalentExpressions UnfoldPowerFunction(EquateOptions option)
        {
            if((option & EquateOptions.UnfoldPowerFunction) != 0){
                return UnfoldPowerFunctionCore();
            }
            return this;
        }

        /// <summary>
        /// Rewrites exponential, root and logarithm leaves as powers or exponents. exp(x) becomes
        /// e^x and sqrt(x) becomes x^0.5. ln(exp(y)) and log_e(exp(y)) become y, log_a(sqrt(a))
        /// becomes 0.5, and log_a(a^p) becomes p. Every other shape returns this.
        /// </summary>
        private EquivalentExpressions UnfoldPowerFunctionCore()
        {
            // Only plain leaves are examined; nested nodes come back untouched.
            if(GetType() != typeof(EquivalentExpressions) || MakeExpression() == null){
                return this;
            }

            var func = Expression.ToFundamentalFunction();
            switch(func){

            case FundamentalFunction.Exp:
                // The exponent is converted through FromExpression, and a constant e of this
                // node's type is raised to it.
                return Powered.From(this.MakeE(), Expression.GetInnerExpressions().Select(FromExpression).First());

            case FundamentalFunction.Sqrt:
                return Powered.From(Expression.GetInnerExpressions().Select(FromExpression).First(), this.MakeConst(0.5));

            case FundamentalFunction.Ln:
            case FundamentalFunction.Log:
                var inners = this.Expression.GetInnerExpressions();
                // baseExpr is the logarithm's argument; a call without operands is left as it is.
                var baseExpr = inners.FirstOrDefault();
                if(baseExpr == null){
                    return this;
                }

                var func_ex = baseExpr.ToFundamentalFunction();
                // ln(sqrt(x)) is kept as it is.
                if(func == FundamentalFunction.Ln && func_ex == FundamentalFunction.Sqrt){
                    return this;
                }

                var innerEx = baseExpr.GetInnerExpressions();
                var subjectEx = innerEx.FirstOrDefault();

                // ln(exp(y)) unfolds straight to y, which is then unfolded again.
                if(func == FundamentalFunction.Ln && func_ex == FundamentalFunction.Exp){
                    var right = FromExpression(subjectEx).UnfoldPowerFunctionCore();
                    return right;
                }

                // mulEx is the logarithm's base: its second operand, or e when there is none, as
                // for Ln. subjectEx and powEx are the first and second operands of the argument.
                // For log(x^3, x), mulEx is x, subjectEx is x and powEx is 3.
                var mulEx = inners.Skip(1).FirstOrDefault(this.MakeE().MakeExpression());
                var powEx = innerEx.Skip(1).FirstOrDefault();

                switch(func_ex){

                case FundamentalFunction.Sqrt:
                    // The base matches the radicand, and log_a(sqrt(a)) is 0.5, so the kept value
                    // becomes the constant 0.5.
                    if(Expression2.Equals(mulEx, subjectEx)){
                        subjectEx = this.MakeConst(0.5).MakeExpression();
                        break;
                    } else{
                        return this;
                    }

                case FundamentalFunction.Exp:
                    // Only a base equal to e cancels the exponential, leaving its exponent.
                    if(Expression2.Equals(mulEx, this.MakeE().MakeExpression())){
                        break;
                    } else{
                        return this;
                    }

                case FundamentalFunction.Power:
                    // log_a(a^p) keeps just p.
                    if(Expression2.Equals(mulEx, subjectEx)){
                        subjectEx = powEx;
                        break;
                    } else{
                        return this;
                    }

                default:
                    return this;

                }

                // The kept operand is converted and unfolded again, so log_a(a^exp(z)) continues
                // on to e^z.
                return FromExpression(subjectEx).UnfoldPowerFunctionCore();

            default:
                return this;
            }
        }

        /// <summary>
        /// By default, a plain leaf is its own single term, and the override below is its own
        /// single factor.
        /// </summary>
        internal virtual EquivalentExpressions[] DistributeSumCore()
        {
            return TypeInference.Array(this);
        }

        internal virtual EquivalentExpressions[] DistributeProductCore()
        {
            return TypeInference.Array(this);
        }


        /// <summary>
        /// Applies compounding to each element and replaces the first element whose result is
        /// non-null, keeping the others in order. Returns null when no element accepted, and
        /// FromList passes that on as "no merge".
        /// </summary>
        private static IEnumerable<EquivalentExpressions> GetExchangedList(IEnumerable<EquivalentExpressions> list, Func<EquivalentExpressions, EquivalentExpressions> compounding)
        {
            var compound = list.Select(compounding).Indexed().Where(pair => ((object)pair.Element) != null).FirstOrDefault();
            if(((object)compound.Element) != null){
                return list.Select((ee, i) => i == compound.Index ? compound.Element : ee);
            }
            return null;
        }

        /// <summary>
        /// Reduces each element and returns the reduced sequence when at least one element came
        /// back as a different object, else null to signal that nothing changed.
        /// </summary>
        private static IEnumerable<EquivalentExpressions> GetReducedList(IEnumerable<EquivalentExpressions> list, EquateOptions option)
        {
            if(list == null){
                return null;
            }

            var reduced = list.ZipValue(ee => ee.Reduce(option))
                              .SelectKeys((ee, after, i) => !ReferenceEquals(ee, after))
                              .ToArray();

            var result = reduced.Any(pair => pair.Key) ? reduced.SelectValue() : null;
            return result;
        }

        /// <summary>
        /// Replaces elements that match remove with null, and returns the sequence passed through
        /// Where() only when something was marked; otherwise it returns null.
        /// </summary>
        private static IEnumerable<EquivalentExpressions> GetReducedList(IEnumerable<EquivalentExpressions> list, Predicate<EquivalentExpressions> remove)
        {
            if(list == null){
                return null;
            }

            var reduced = list.Select(ee => remove(ee) ? null : ee)
                              .ToArray();

            var result = reduced.Any(ee => ((object)ee) == null) ? reduced.Where() : null;
            return result;
        }


        /// <summary>
        /// Builds 2 as 1 compounded with 1 in this node's type: with ReduceConstAdd it folds to the
        /// constant 2, otherwise it stays the Sum 1 + 1.
        /// </summary>
        private EquivalentExpressions Make2Compound(EquateOptions option)
        {
            var one = this.MakeConst(1);
            return one.AddOrCompound(one, option);
        }

        /// <summary>
        /// Tries a rewrite first and falls back to a plain structural Add when CompoundAdd returns
        /// null; MulOrCompound and PowOrCompound follow the same pattern.
        /// </summary>
        private EquivalentExpressions AddOrCompound(EquivalentExpressions other, EquateOptions option)
        {
            return
                CompoundAdd(other, option) ??
                Add(other);
        }

        private EquivalentExpressions CompoundAdd(EquivalentExpressions other, EquateOptions option)
        {
            // Under Reduce01, adding a zero returns the other operand.
            if((option & EquateOptions.Reduce01) != 0){
                if(other.IsSameValue(0)){
                    return this;
                }
                if(IsSameValue(0)){
                    return other;
                }
            }

            // Double dispatch on other's runtime type selects this node's matching CompoundAddCore
            // overload. A plain other is handled by its CompoundAddBase with the operands swapped.
            return TypeInference.TypeSwitch(TypeInference.Cash(other))
                .Case<Sum, EquivalentExpressions>(cast => CompoundAddCore(cast, option))
                .Case<Product>(cast => CompoundAddCore(cast, option))
                .Case<Powered>(cast => CompoundAddCore(cast, option))
                .Default(() => other.CompoundAddBase(this, option));
        }

        /// <summary>
        /// Compares the two built expressions. Under ReduceConstAdd two constants are evaluated
        /// into one, so 2 + 3 becomes 5. Under CompoundSumToMultiply two equal non-constant trees
        /// become 2 * x. Anything else gives null.
        /// </summary>
        private EquivalentExpressions CompoundAddBase(EquivalentExpressions other, EquateOptions option)
        {
            var ex = MakeExpression();
            var ey = other.MakeExpression();

            if(((option & EquateOptions.ReduceConstAdd) != 0) && ex.NodeType == ExpressionType.Constant && ey.NodeType == ExpressionType.Constant){
                return new EquivalentExpressions(Expression2.Add(ex, ey).ToConst());
            }

            if(((option & EquateOptions.CompoundSumToMultiply) != 0) && ex.NodeType != ExpressionType.Constant && ey.NodeType != ExpressionType.Constant && Expression2.Equals(ex, ey)){
                return Make2Compound(option).MulOrCompound(this, option);
            }

            return null;
        }

        internal virtual EquivalentExpressions CompoundAddCore(Sum other, EquateOptions option)
        {
            // A leaf added to a Sum is offered to each of the sum's terms.
            return other.CompoundAddSumCore(this, option);
        }

        internal virtual EquivalentExpressions CompoundAddCore(Product other, EquateOptions option)
        {
            // A leaf added to a product that contains it is factored out: x + a*b*x becomes (a*b +
            // 1)*x. Only the first matching factor is removed.
            if((option & EquateOptions.CompoundSumToMultiply) != 0){
                var thisIndex = other.ProductList.IndexOf(this);
                if(thisIndex >= 0){
                    return Product.FromList(other.ProductList.Where((v, i) => i != thisIndex), null)
                              .AddOrCompound(other.MakeConst(1), option)
                              .MulOrCompound(this, option);
                }
            }

            return null;
        }

        internal virtual EquivalentExpressions CompoundAddCore(Powered other, EquateOptions option)
        {
            // Adding a leaf and a power gives no rewrite.
            return null;
        }






        private EquivalentExpressions MulOrCompound(EquivalentExpressions other, EquateOptions option)
        {
            return
                CompoundMul(other, option) ??
                Multiply(other);
        }

        private EquivalentExpressions CompoundMul(EquivalentExpressions other, EquateOptions option)
        {
            // Under Reduce01, a zero on either side gives a constant 0 typed like the other
            // operand, and a one on either side returns the other operand; the zero tests run
            // before the one tests.
            if((option & EquateOptions.Reduce01) != 0){
                if(other.IsSameValue(0)){
                    return this.MakeConst(0);
                }
                if(other.IsSameValue(1)){
                    return this;
                }
                if(IsSameValue(0)){
                    return other.MakeConst(0);
                }
                if(IsSameValue(1)){
                    return other;
                }
            }

            // Dispatches on other's runtime type, just as CompoundAdd does.
            return TypeInference.TypeSwitch(TypeInference.Cash(other))
                .Case<Sum, EquivalentExpressions>(cast => CompoundMulCore(cast, option))
                .Case<Product>(cast => CompoundMulCore(cast, option))
                .Case<Powered>(cast => CompoundMulCore(cast, option))
                .Default(() => other.CompoundMulBase(this, option));
        }

        /// <summary>
        /// Under ReduceConstMultiply two constants fold into their product. Under
        /// CompoundProductToPower equal non-constant trees become x^2, with the 2 built by
        /// Make2Compound.
        /// </summary>
        private EquivalentExpressions CompoundMulBase(EquivalentExpressions other, EquateOptions option)
        {
            var ex = MakeExpression();
            var ey = other.MakeExpression();

            if(((option & EquateOptions.ReduceConstMultiply) != 0) && ex.NodeType == ExpressionType.Constant && ey.NodeType == ExpressionType.Constant){
                return new EquivalentExpressions(Expression2.Multiply(ex, ey).ToConst());
            }

            if(((option & EquateOptions.CompoundProductToPower) != 0) && ex.NodeType != ExpressionType.Constant && Expression2.Equals(ex, ey)){
                return PowOrCompound(Make2Compound(option), option);
            }

            return null;
        }

        internal virtual EquivalentExpressions CompoundMulCore(Sum other, EquateOptions option)
        {
            // A leaf times a Sum is not rewritten.
            return null;
        }

        internal virtual EquivalentExpressions CompoundMulCore(Product other, EquateOptions option)
        {
            // A leaf times a Product is offered to each of the product's factors.
            return other.CompoundMulProductCore(this, option);
        }

        internal virtual EquivalentExpressions CompoundMulCore(Powered other, EquateOptions option)
        {
            // A leaf times a power whose base equals the leaf becomes a power with exponent + 1.
            return other.CompoundMulPowerCore(this, option);
        }






        private EquivalentExpressions PowOrCompound(EquivalentExpressions other, EquateOptions option)
        {
            return
                CompoundPow(other, option) ??
                Power(other);
        }

        private EquivalentExpressions CompoundPow(EquivalentExpressions other, EquateOptions option)
        {
            // Applies the 0 and 1 power rules first. Beyond those, only two plain constants are
            // folded, and only under ReduceConstPower.
            var ee = Powered.ReduceCore(this, other, option);
            if(((object)ee) != null){
                return ee;
            }

            if(this.IsBaseType && other.IsBaseType){
                var ex = MakeExpression();
                var ey = other.MakeExpression();

                if(((option & EquateOptions.ReduceConstPower) != 0) && ex.NodeType == ExpressionType.Constant && ey.NodeType == ExpressionType.Constant){
                    // Unless ReduceConstDivide is set, a constant exponent for which
                    // OperationInfo.IsMinus returns true, called for the constant's own type,
                    // blocks folding and returns null.
                    if((option & EquateOptions.ReduceConstDivide) == 0){
                        var c = ey as ConstantExpression;
                        if(c != null){
                            Expression<Func<bool>> le = () => OperationInfo.IsMinus<object>(null);
                            if(ModuleInfo.InvokeStaticMethod<bool>(le, c.Type, c.Value)){
                                return null;
                            }
                        }
                    }

                    // Otherwise the power is evaluated into one constant, so 2 and 3 give 8.
                    return new EquivalentExpressions(Expression2.Power(ex, ey).ToConst());
                }
            }

            return null;
        }

        /// <summary>
        /// Under ReduceConst, a plain leaf whose tree ContainsFreeParameter reports free of
        /// parameters is evaluated into a single constant, so a leaf sqrt(4.0) becomes 2.0.
        /// </summary>
        internal virtual EquivalentExpressions Reduce(EquateOptions option)
        {
            var ex = MakeExpression();
            if(((option & EquateOptions.ReduceConst) != 0) && !ex.ContainsFreeParameter()){
                return new EquivalentExpressions(ex.ToConst());
            }
            return this;
        }


        /// <summary>
        /// Sorts a copy of the operands by CompareTo under the same options.
        /// </summary>
        private static IEnumerable<EquivalentExpressions> Order(IEnumerable<EquivalentExpressions> list, EquateOptions option)
        {
            var array = list.ToArrayCast();
            array.Sort((x, y) => x.CompareTo(y, option));
            return array;
        }

        private static EquivalentExpressions CompoundSum(IEnumerable<EquivalentExpressions> sumList, EquateOptions option)
        {
            // Sorting first groups operands by kind: leaves, then sums, products and powers,
            // unless DecendByComplex reverses the order.
            var array = Order(sumList, option).ToArrayCast();

            if((option & EquateOptions.CompoundSumToMultiply) == 0){
                return Sum.FromList(array, null);
            }

            // Folds left to right with AddOrCompound, so each partial result tries to absorb the
            // next term: x, x, y gives 2*x and then 2*x + y.
            var com = array.Aggregate((x, y) => x.AddOrCompound(y, option));
            return com;
        }

        private static EquivalentExpressions CompoundProduct(IEnumerable<EquivalentExpressions> prodList, EquateOptions option)
        {
            var array = Order(prodList, option).ToArrayCast();

            if((option & EquateOptions.CompoundProductToPower) == 0){
                return Product.FromList(array, null);
            }

            // Folds the same way with MulOrCompound, so x, x, y gives x^2 and then x^2 * y.
            var com = array.Aggregate((x, y) => x.MulOrCompound(y, option));
            return com;
        }

        /// <summary>
        /// Differentiates the built expression with respect to x and converts the derivative back
        /// through FromExpression.
        /// </summary>
        private EquivalentExpressions Differentiate(ParameterExpression x)
        {
            var ex = MakeExpression();

            var deri = FromExpression(ex.Differentiate(x));
            return deri;
        }

        #endregion
    }
}
