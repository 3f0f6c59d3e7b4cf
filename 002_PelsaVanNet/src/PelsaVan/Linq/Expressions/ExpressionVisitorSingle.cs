/*
 * Provides a visitor base that asks a derived class, at each overridden node hook, whether to
 * descend, and uses it to differentiate an expression tree with respect to one parameter.
 * ExpressionVisitorSingle sends each Expression node through VisitChildren, which may replace the
 * node and returns whether the standard recursion into children should run. Non-Expression parts
 * such as catch blocks and bindings go through VisitChildrenObject instead.
 * ExpressionVisitDifferentiate overrides the arithmetic, call, parameter, conditional and switch
 * hooks to build derivatives with calculus rules in its two Remake helpers, and routes other nodes
 * to VisitChildren. A null result anywhere in the derivative visitor stands for a derivative of
 * zero.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;

namespace PelsaVan.Linq.Expressions
{
    /// <summary>
    /// Gates the standard ExpressionVisitor recursion, so a subclass can decide per node whether to
    /// rewrite the node wholesale or let the base walk its children.
    /// </summary>
    public abstract class ExpressionVisitorSingle : ExpressionVisitor
    {
        /// <summary>
        /// Contract: may overwrite node with a replacement, which can be null. Returning false
        /// makes the hook return that value without descending; returning true lets the base visit
        /// the children of the original node.
        /// </summary>
        protected abstract bool VisitChildren(ref Expression node);

        /// <summary>
        /// Gate for non-Expression tree parts; since the argument is passed as object it cannot be
        /// replaced, only allowed or refused descent.
        /// </summary>
        protected abstract bool VisitChildrenObject(object node);

        /// <summary>
        /// Hides the static object.Equals and object.ReferenceEquals from IntelliSense on this type
        /// while forwarding unchanged, so calls through the class name behave as on object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }
        /// <summary>
        /// Sealed, so no subclass can change equality or hashing; both forward to the inherited
        /// implementation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override int GetHashCode()
        {
            return base.GetHashCode();
        }


        /// <summary>
        /// Every Expression hook below repeats this gate. The node is widened to Expression so
        /// VisitChildren can swap in any node type. When it answers true, base still recurses into
        /// the original node, and any replacement it wrote is discarded.
        /// </summary>
        protected override Expression VisitBinary(BinaryExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitBinary(node);
        }

        protected override Expression VisitBlock(BlockExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitBlock(node);
        }

        protected override Expression VisitConditional(ConditionalExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitConditional(node);
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitConstant(node);
        }

        protected override Expression VisitDebugInfo(DebugInfoExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitDebugInfo(node);
        }

        protected override Expression VisitDefault(DefaultExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitDefault(node);
        }

        protected override Expression VisitDynamic(DynamicExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitDynamic(node);
        }

        protected override Expression VisitExtension(Expression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitExtension(node);
        }

        protected override Expression VisitGoto(GotoExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitGoto(node);
        }

        protected override Expression VisitIndex(IndexExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitIndex(node);
        }

        protected override Expression VisitInvocation(InvocationExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitInvocation(node);
        }

        protected override Expression VisitLabel(LabelExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitLabel(node);
        }

        /// <summary>
        /// base.VisitLambda infers T from node, so the typed lambda path of the base visitor is
        /// kept.
        /// </summary>
        protected override Expression VisitLambda<T>(Expression<T> node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitLambda(node);
        }

        protected override Expression VisitListInit(ListInitExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitListInit(node);
        }

        protected override Expression VisitLoop(LoopExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitLoop(node);
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitMember(node);
        }

        protected override Expression VisitMemberInit(MemberInitExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitMemberInit(node);
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitMethodCall(node);
        }

        protected override Expression VisitNew(NewExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitNew(node);
        }

        protected override Expression VisitNewArray(NewArrayExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitNewArray(node);
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitParameter(node);
        }

        protected override Expression VisitRuntimeVariables(RuntimeVariablesExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitRuntimeVariables(node);
        }

        protected override Expression VisitSwitch(SwitchExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitSwitch(node);
        }

        protected override Expression VisitTry(TryExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitTry(node);
        }

        protected override Expression VisitTypeBinary(TypeBinaryExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitTypeBinary(node);
        }

        protected override Expression VisitUnary(UnaryExpression node)
        {
            var returnNode = node as Expression;
            if (!VisitChildren(ref returnNode)) return returnNode;
            return base.VisitUnary(node);
        }


        /// <summary>
        /// Every non-Expression hook below repeats this gate. When VisitChildrenObject answers
        /// false, the part is returned as it came in, untouched.
        /// </summary>
        protected override CatchBlock VisitCatchBlock(CatchBlock node)
        {
            if (!VisitChildrenObject(node)) return node;
            return base.VisitCatchBlock(node);
        }

        protected override ElementInit VisitElementInit(ElementInit node)
        {
            if (!VisitChildrenObject(node)) return node;
            return base.VisitElementInit(node);
        }

        protected override LabelTarget VisitLabelTarget(LabelTarget node)
        {
            if (!VisitChildrenObject(node)) return node;
            return base.VisitLabelTarget(node);
        }

        protected override MemberAssignment VisitMemberAssignment(MemberAssignment node)
        {
            if (!VisitChildrenObject(node)) return node;
            return base.VisitMemberAssignment(node);
        }

        protected override MemberBinding VisitMemberBinding(MemberBinding node)
        {
            if (!VisitChildrenObject(node)) return node;
            return base.VisitMemberBinding(node);
        }

        protected override MemberListBinding VisitMemberListBinding(MemberListBinding node)
        {
            if (!VisitChildrenObject(node)) return node;
            return base.VisitMemberListBinding(node);
        }

        protected override MemberMemberBinding VisitMemberMemberBinding(MemberMemberBinding node)
        {
            if (!VisitChildrenObject(node)) return node;
            return base.VisitMemberMemberBinding(node);
        }

        protected override SwitchCase VisitSwitchCase(SwitchCase node)
        {
            if (!VisitChildrenObject(node)) return node;
            return base.VisitSwitchCase(node);
        }
    }

    /// <summary>
    /// Builds the derivative of a tree with respect to _x. Nodes it cannot differentiate by rule
    /// become Expression2.Differentiated placeholders, and nodes independent of _x yield null,
    /// meaning zero.
    /// </summary>
    internal class ExpressionVisitDifferentiate : ExpressionVisitorSingle
    {
        private readonly ParameterExpression _x;
        /// <summary>
        /// Expressions treated as depending on _x. Their derivative is left symbolic as
        /// Expression2.Differentiated(e, _x) rather than expanded.
        /// </summary>
        private readonly Expression[] _following;


        /// <summary>
        /// With no trailing arguments, params gives an empty array, so only _x itself counts as a
        /// dependency.
        /// </summary>
        public ExpressionVisitDifferentiate(ParameterExpression x, params Expression[] following)
        {
            _x = x;
            _following = following;
        }

        public override Expression Visit(Expression node)
        {
            return base.Visit(node);
        }


        /// <summary>
        /// A node depends on the variable if it contains _x or any of the following expressions.
        /// This decides both the zero (null) case and the placeholder case.
        /// </summary>
        private bool ContainsParameter(Expression node)
        {
            var result = Expression2.Contains(node, _x) || _following.Any(e => Expression2.Contains(node, e));
            return result;
        }

        /// <summary>
        /// Fallback for every node kind without its own rule here. It always answers false, so the
        /// base visitor never recurses. Example: for a lambda containing _x the result is
        /// Differentiated(lambda, _x); for one without it, null.
        /// </summary>
        protected override bool VisitChildren(ref Expression node)
        {
            if (ContainsParameter(node))
            {
                node = Expression2.Differentiated(node, _x);
                return false;
            }
            node = null;
            return false;
        }

        /// <summary>
        /// Non-Expression parts are never descended into through the base visitor. VisitSwitchCase
        /// is overridden directly and does not use this gate.
        /// </summary>
        protected override bool VisitChildrenObject(object node)
        {
            return false;
        }

        /// <summary>
        /// The operand is differentiated first; Remake then applies the chain rule for this
        /// operator to operand and derivative.
        /// </summary>
        protected override Expression VisitUnary(UnaryExpression node)
        {
            return Remake(
                node,
                node.Operand,
                Visit(node.Operand),
                ex => node.Update(ex));
        }

        /// <summary>
        /// The update lambda rebuilds this same operator, keeping its conversion, over new
        /// operands. Remake uses it to reuse the operator, e.g. for Add update(dl, dr) yields dl +
        /// dr.
        /// </summary>
        protected override Expression VisitBinary(BinaryExpression node)
        {
            return Remake(
                node,
                node.Left,
                node.Right,
                Visit(node.Left),
                Visit(node.Right),
                (l, r) => node.Update(l, node.Conversion, r));
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            // Method calls are mapped onto the unary or binary Remake rules. Static calls use
            // their arguments as operands, and instance calls use the target object as the first
            // operand.
            if (node.Method.IsStatic)
            {
                switch (node.Arguments.Count)
                {
                    // One-argument static call such as a sine. The rebuilt call receives
                    // ex.Cash().Repeat(1) as its argument list.
                    case 1:
                        return Remake(
                            node,
                            node.Arguments[0],
                            Visit(node.Arguments[0]),
                            ex => node.Update(node.Object, ex.Cash().Repeat(1)));
                    // Two-argument static call, such as a power or log; the argument pair is
                    // handed to the binary rules as left and right.
                    case 2:
                        return Remake(
                            node,
                            node.Arguments[0],
                            node.Arguments[1],
                            Visit(node.Arguments[0]),
                            Visit(node.Arguments[1]),
                            (l, r) => node.Update(node.Object, TypeInference.Array(l, r)));
                }
            }
            else
            {
                switch (node.Arguments.Count)
                {
                    // Parameterless instance call: the target object is the only operand.
                    case 0:
                        return Remake(
                            node,
                            node.Object,
                            Visit(node.Object),
                            ex => node.Update(ex, node.Arguments));
                    // Instance call with one argument: the object is the left operand and the
                    // argument is the right.
                    case 1:
                        return Remake(
                            node,
                            node.Object,
                            node.Arguments[0],
                            Visit(node.Object),
                            Visit(node.Arguments[0]),
                            (l, r) => node.Update(l, r.Cash().Repeat(1)));
                }
            }
            // Any other shape falls through to the gated base hook, which yields a Differentiated
            // placeholder when the call depends on the variable, else null.
            return base.VisitMethodCall(node);
        }

        /// <summary>
        /// Leaf rules: d_x/d_x is 1, built by Expression2.As from node. A following expression
        /// stays symbolic. Any other parameter is independent, so null (zero).
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression node)
        {
            if (object.ReferenceEquals(node, _x))
            {
                return Expression2.As(1, node);
            }
            if (_following.Any(e => object.ReferenceEquals(node, e)))
            {
                return Expression2.Differentiated(node, _x);
            }
            return null;
        }

        /// <summary>
        /// Constants, defaults and debug info never depend on the variable, so their derivative is
        /// null.
        /// </summary>
        protected override Expression VisitConstant(ConstantExpression node)
        {
            return null;
        }

        protected override Expression VisitDefault(DefaultExpression node)
        {
            return null;
        }

        protected override Expression VisitDebugInfo(DebugInfoExpression node)
        {
            return null;
        }

        /// <summary>
        /// Differentiates branch by branch only when the test is free of the variable; a test that
        /// depends on it falls to the placeholder path through base.
        /// </summary>
        protected override Expression VisitConditional(ConditionalExpression node)
        {
            if (!ContainsParameter(node.Test) && ContainsParameter(node))
            {
                // Update needs real expressions, so a branch whose derivative is null is replaced
                // by a zero built by Expression2.As from that branch. Example: c ? x : 5 becomes c
                // ? 1 : 0.
                return node.Update(
                    node.Test,
                    Visit(node.IfTrue) ?? Expression2.As(0, node.IfTrue),
                    Visit(node.IfFalse) ?? Expression2.As(0, node.IfFalse));
            }
            // Reached when the test depends on the variable, giving a Differentiated placeholder,
            // or when nothing does, giving null.
            return base.VisitConditional(node);
        }

        /// <summary>
        /// Same scheme as the conditional: the switch value must be free of the variable, and each
        /// case body and the default body are differentiated.
        /// </summary>
        protected override Expression VisitSwitch(SwitchExpression node)
        {
            if (!ContainsParameter(node.SwitchValue) && ContainsParameter(node))
            {
                return node.Update(
                    node.SwitchValue,
                    node.Cases.Select(VisitSwitchCase),
                    (Visit(node.DefaultBody) ?? Expression2.As(0, node.DefaultBody))
                    );
            }
            return base.VisitSwitch(node);
        }

        /// <summary>
        /// Test values are kept as they are; only the body is differentiated, with a typed zero
        /// standing in for a null derivative.
        /// </summary>
        protected override SwitchCase VisitSwitchCase(SwitchCase node)
        {
            var newCase = node.Update(
                node.TestValues,
                Visit(node.Body) ?? Expression2.As(0, node.Body));
            return newCase;
        }

        /// <summary>
        /// Binary chain rules. l and r are the operands and dl and dr their derivatives, with null
        /// meaning zero. Three branches cover both, only right, and only left dependent; if both
        /// are null the result is null.
        /// </summary>
        private Expression Remake(
            Expression original,
            Expression l, Expression r,
            Expression dl, Expression dr,
            Func<Expression, Expression, Expression> update)
        {
            // Both operands depend on the variable: full two-sided rules.
            if (dl != null && dr != null)
            {
                switch (Expression2.ToFundamentalFunction(original))
                {
                    case FundamentalFunction.Add:
                    case FundamentalFunction.Subtract:
                        return update(dl, dr);
                    // Product rule: dl*r + l*dr. Example: x*x with dl = dr = 1 gives 1*x + x*1.
                    case FundamentalFunction.Multiply:
                        return Expression2.Add(update(dl, r), update(l, dr));
                    // Quotient rule as dl/r - l*(dr/r^2). Both divisions reuse this node's
                    // operator through update.
                    case FundamentalFunction.Divide:
                        return Expression2.Subtract(update(dl, r), Expression2.Multiply(l, update(dr, Expression2.Pow(r, 2))));
                    // General power rule: d(l^r) = (dr*ln l + r*dl/l) * l^r, reusing original for
                    // l^r.
                    case FundamentalFunction.Power:
                        return Expression2.Multiply(Expression2.Add(Expression2.Multiply(dr, Expression2.Ln(l)), Expression2.Divide(Expression2.Multiply(r, dl), l)), original);
                    // Treats the node as ln l / ln r and differentiates that: dl/(l ln r) - ln l *
                    // dr/(r (ln r)^2).
                    case FundamentalFunction.Log:
                        return Expression2.Subtract(Expression2.Divide(dl, Expression2.Multiply(l, Expression2.Ln(r))), Expression2.Divide(Expression2.Multiply(Expression2.Ln(l), dr), Expression2.Multiply(r, Expression2.Pow(Expression2.Ln(r), 2))));
                    // Treats l << r as l*2^r, so the derivative is (dl/l + ln 2 * dr) * original.
                    // Expression2.As(2, dr) builds the 2 whose log is taken.
                    case FundamentalFunction.LeftShift:
                        return Expression2.Multiply(Expression2.Add(Expression2.Divide(dl, l), Expression2.Multiply(Expression2.Ln(Expression2.As(2, dr)), dr)), original);
                    // Mirrors the left shift with l / 2^r, so the ln 2 * dr term is subtracted.
                    case FundamentalFunction.RightShift:
                        return Expression2.Multiply(Expression2.Subtract(Expression2.Divide(dl, l), Expression2.Multiply(Expression2.Ln(Expression2.As(2, dr)), dr)), original);
                    // No rule for these with both sides dependent, so the derivative stays
                    // symbolic.
                    case FundamentalFunction.Modulo:
                    case FundamentalFunction.And:
                    case FundamentalFunction.Or:
                    case FundamentalFunction.ExclusiveOr:
                    case FundamentalFunction.Coalesce:
                    default:
                        return Expression2.Differentiated(original, _x);
                }
            }
            // Only the right operand depends on the variable, so l acts as a constant.
            if (dr != null)
            {
                // For an assignment the target is kept and the right side's derivative is assigned
                // to it.
                if (original.NodeType == ExpressionType.Assign)
                {
                    return update(l, dr);
                }
                switch (Expression2.ToFundamentalFunction(original))
                {
                    case FundamentalFunction.Add:
                        return dr;
                    case FundamentalFunction.Subtract:
                        return Expression2.Negate(dr);
                    case FundamentalFunction.Multiply:
                    case FundamentalFunction.ExclusiveOr:
                    case FundamentalFunction.Coalesce:
                        return update(l, dr);
                    case FundamentalFunction.Divide:
                        // d(l/r) with constant l is -dr * l/r^2; update(l, r^2) builds the l/r^2
                        // quotient.
                        return Expression2.Multiply(Expression2.Negate(dr), update(l, Expression2.Pow(r, 2)));
                    case FundamentalFunction.LeftShift:
                        // 2^r term only: ln 2 * dr * original, negated for the right shift below.
                        return Expression2.Multiply(Expression2.Multiply(Expression2.Ln(Expression2.As(2, dr)), dr), original);
                    case FundamentalFunction.RightShift:
                        return Expression2.Multiply(Expression2.Multiply(Expression2.Negate(Expression2.Ln(Expression2.As(2, dr))), dr), original);
                    case FundamentalFunction.Power:
                        // Exponential in r: d(l^r) = ln l * dr * l^r.
                        return Expression2.Multiply(Expression2.Multiply(Expression2.Ln(l), dr), original);
                    case FundamentalFunction.Log:
                        return Expression2.Divide(Expression2.Multiply(Expression2.Negate(Expression2.Ln(l)), dr), Expression2.Multiply(r, Expression2.Pow(Expression2.Ln(r), 2)));
                    // A bitwise or logical And whose only dependent side is one operand is given a
                    // zero derivative here, the same as in the left-only branch.
                    case FundamentalFunction.And:
                        return null;
                    case FundamentalFunction.Modulo:
                    case FundamentalFunction.Or:
                    default:
                        return Expression2.Differentiated(original, _x);
                }
            }
            // Only the left operand depends on the variable, so r acts as a constant.
            if (dl != null)
            {
                switch (Expression2.ToFundamentalFunction(original))
                {
                    case FundamentalFunction.Add:
                    case FundamentalFunction.Subtract:
                        return dl;
                    // Operations linear in l for a fixed r reuse the operator on dl. Example:
                    // (x*3) gives 1*3, and (x << 2) gives 1 << 2, i.e. 4.
                    case FundamentalFunction.Multiply:
                    case FundamentalFunction.Divide:
                    case FundamentalFunction.Modulo:
                    case FundamentalFunction.ExclusiveOr:
                    case FundamentalFunction.Coalesce:
                    case FundamentalFunction.LeftShift:
                    case FundamentalFunction.RightShift:
                        return update(dl, r);
                    // Power rule with constant exponent: r*dl*l^(r-1). Example: x^3 gives
                    // 3*1*x^(3-1).
                    case FundamentalFunction.Power:
                        return Expression2.Multiply(Expression2.Multiply(r, dl), update(l, Expression2.Subtract(r, 1)));
                    // Log base r of l with r fixed: dl / l / ln r.
                    case FundamentalFunction.Log:
                        return Expression2.Divide(Expression2.Divide(dl, l), Expression2.Ln(r));
                    case FundamentalFunction.And:
                        return null;
                    case FundamentalFunction.Or:
                    default:
                        return Expression2.Differentiated(original, _x);
                }
            }
            // Neither operand depends on the variable, so the derivative is zero (null).
            return null;
        }

        /// <summary>
        /// Unary chain rules: ex is the operand and dex its derivative. A null dex means the
        /// operand is constant, so the whole result is null.
        /// </summary>
        private Expression Remake(Expression original, Expression ex, Expression dex, Func<Expression, Expression> update)
        {
            if (dex != null)
            {
                switch (Expression2.ToFundamentalFunction(original))
                {
                    // Linear operators commute with differentiation, so the same operator is
                    // applied to dex.
                    case FundamentalFunction.UnaryPlus:
                    case FundamentalFunction.Negate:
                    case FundamentalFunction.Not:
                    case FundamentalFunction.OnesComplement:
                        return update(dex);
                    // Shifting by a constant leaves the slope unchanged, and ErrorToZero is given
                    // dex directly.
                    case FundamentalFunction.Increment:
                    case FundamentalFunction.Decrement:
                    case FundamentalFunction.ErrorToZero:
                        return dex;
                    // d(e^u) = du * e^u, reusing original for e^u.
                    case FundamentalFunction.Exp:
                        return Expression2.Multiply(dex, original);
                    case FundamentalFunction.Ln:
                        return Expression2.Divide(dex, ex);
                    case FundamentalFunction.Sqrt:
                        // d sqrt(u) = du / (2 sqrt u): a one-half factor times dex over ex raised
                        // to one half.
                        return Expression2.Multiply(Expression2.AsDivide(1, 2, ex), Expression2.Divide(dex, Expression2.Pow(ex, 1, 2)));
                    case FundamentalFunction.Square:
                        // d(u^2) = 2 * du * u.
                        return Expression2.Multiply(Expression2.Multiply(2, dex), ex);
                    case FundamentalFunction.Abs:
                        // d|u| = du * u / |u|, reusing original for |u|.
                        return Expression2.Divide(Expression2.Multiply(dex, ex), original);
                    case FundamentalFunction.Sin:
                        return Expression2.Multiply(Expression2.Cos(ex), dex);
                    case FundamentalFunction.Cos:
                        return Expression2.Multiply(Expression2.Negate(Expression2.Sin(ex)), dex);
                    case FundamentalFunction.Tan:
                        return Expression2.Divide(dex, Expression2.Pow(Expression2.Cos(ex), 2));
                    case FundamentalFunction.Asin:
                        // d asin(u) = du / sqrt(1 - u^2); acos below is the same with dex negated.
                        return Expression2.Divide(dex, Expression2.Pow(Expression2.Subtract(1, Expression2.Multiply(ex, ex)), 1, 2));
                    case FundamentalFunction.Acos:
                        return Expression2.Divide(Expression2.Negate(dex), Expression2.Pow(Expression2.Subtract(1, Expression2.Multiply(ex, ex)), 1, 2));
                    case FundamentalFunction.Atan:
                        return Expression2.Divide(dex, Expression2.Add(1, Expression2.Multiply(ex, ex)));
                    case FundamentalFunction.Sinh:
                        // Hyperbolic cosine and sine are built as calls to the methods
                        // OperationInfo.Method picks for ex.Type, so the result keeps the
                        // operand's numeric type.
                        return Expression2.Multiply(Expression.Call(OperationInfo.Method.Cosh(ex.Type), ex), dex);
                    case FundamentalFunction.Cosh:
                        return Expression2.Multiply(Expression.Call(OperationInfo.Method.Sinh(ex.Type), ex), dex);
                    case FundamentalFunction.Tanh:
                        // d tanh(u) = (1 - tanh(u)^2) * du, reusing original for tanh(u).
                        return Expression2.Multiply(Expression2.Subtract(1, Expression2.Multiply(original, original)), dex);
                    // Unknown unary functions stay symbolic as a Differentiated placeholder.
                    default:
                        return Expression2.Differentiated(original, _x);
                }
            }
            return null;
        }
    }
}
