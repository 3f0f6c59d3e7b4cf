/*
 * Four rewriters for expression trees: one swaps a single node instance for another, one inlines
 * invoked lambdas, one turns Expression2.Const calls into constants, and one rewrites calls that
 * stand for operators into unary or binary nodes.
 */
using PelsaVan.Reflection;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace PelsaVan.Linq.Expressions
{
    internal class ExpressionVisitReplacer : ExpressionVisitor
    {
        private readonly Expression _before;
        private readonly Expression _after;

        public ExpressionVisitReplacer(Expression before, Expression after)
        {
            _before = before;
            _after = after;
        }

        public sealed override Expression Visit(Expression node)
        {
            // Matching is by reference, and the replacement is returned as is, without visiting
            // inside it.
            return ReferenceEquals(_before, node) ? _after : base.Visit(node);
        }
    }

    internal class ExpressionVisitParameterReplacer : ExpressionVisitor
    {
        #region override
        protected override Expression VisitInvocation(InvocationExpression node)
        {
            var node_ex = node.Expression as LambdaExpression;
            // Only a lambda invoked directly is inlined: each argument and parameter pair is
            // substituted in the body, and the resulting body is returned without being visited
            // again.
            if (node_ex != null) return node.Arguments.ZipKey(node_ex.Parameters).Aggregate(node_ex.Body, (body, pair) => body.Replace(pair.Key, pair.Value));
            return base.VisitInvocation(node);
        }
        #endregion
    }

    internal class ExpressionVisitConstReplacer : ExpressionVisitor
    {
        static readonly MethodInfo __method = ModuleInfo.GetMethod(() => Expression2.Const(0));

        #region override
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            // Name and declaring type are compared rather than the MethodInfo itself, so every
            // overload or generic instantiation of Expression2.Const matches; its first argument
            // is turned into a constant.
            return node.Method.Name == __method.Name && node.Method.DeclaringType == __method.DeclaringType ? node.Arguments[0].ToConst() : base.VisitMethodCall(node);
        }
        #endregion
    }

    internal class ExpressionVisitOperationReplacer : ExpressionVisitor
    {
        #region override
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            // Children are rewritten first, so an operator call nested in an argument is converted
            // before its parent.
            node = (MethodCallExpression)base.VisitMethodCall(node);
            FundamentalFunction function = node.ToFundamentalFunction();
            if (function.ToExpressionType() == ExpressionType.Call) return node;
            if (OperationInfoConverter.IsUnary(function)) return Expression.MakeUnary(function.ToExpressionType(), node.Arguments.Count > 0 ? node.Arguments[0] : node.Object, node.Type, node.Method);
            // With two or more arguments the first two are the operands; otherwise the instance
            // object is the left operand and the first argument the right.
            if (OperationInfoConverter.IsBinary(function) || OperationInfoConverter.IsBinaryBoolean(function) || OperationInfoConverter.IsBinaryInt(function)) return Expression.MakeBinary(function.ToExpressionType(), node.Arguments.Count >= 2 ? node.Arguments[0] : node.Object, node.Arguments.Count >= 2 ? node.Arguments[1] : node.Arguments[0], false, node.Method);
            return node;
        }
        #endregion
    }
}
