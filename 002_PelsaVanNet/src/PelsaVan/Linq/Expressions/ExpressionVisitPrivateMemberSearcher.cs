/*
 * Flags any expression tree that reaches non-public code. Each override checks the method,
 * indexer, constructor or member a node uses, and calls Find, ending the walk, when its access
 * level is not public; otherwise the base visitor descends into the children. Member initialisers,
 * member bindings, dynamic and extension nodes are flagged outright, whatever they contain.
 */
using PelsaVan.Reflection;
using System.Linq.Expressions;

namespace PelsaVan.Linq.Expressions
{
    internal class ExpressionVisitPrivateMemberSearcher : ExpressionVisitSearcher
    {
        #region override
        protected sealed override Expression VisitBinary(BinaryExpression node)
        {
            var method = TypeInference.Cash(node.Method);
            // A null Method means a built-in operator, so the default true lets it through; for
            // example int a + b descends, while a user-defined operator that is not public is
            // flagged.
            return method.IfNotNull(method_ => method_.IsPublicAccessLevel(), true) ? base.VisitBinary(node) : Find(node);
        }

        protected sealed override Expression VisitUnary(UnaryExpression node)
        {
            var method = TypeInference.Cash(node.Method);
            return method.IfNotNull(method_ => method_.IsPublicAccessLevel(), true) ? base.VisitUnary(node) : Find(node);
        }

        protected sealed override Expression VisitSwitch(SwitchExpression node)
        {
            var method = TypeInference.Cash(node.Comparison);
            // Comparison is null when the switch uses default equality, and that case is treated
            // as public.
            return method.IfNotNull(method_ => method_.IsPublicAccessLevel(), true) ? base.VisitSwitch(node) : Find(node);
        }

        protected sealed override Expression VisitMethodCall(MethodCallExpression node)
        {
            return node.Method.IsPublicAccessLevel() ? base.VisitMethodCall(node) : Find(node);
        }

        protected sealed override Expression VisitIndex(IndexExpression node)
        {
            // Indexer is null for array access and Constructor is null for a value type's default
            // construction; both are taken as public.
            return node.Indexer == null || node.Indexer.IsPublicAccessLevel() ? base.VisitIndex(node) : Find(node);
        }

        protected sealed override Expression VisitNew(NewExpression node)
        {
            return node.Constructor == null || node.Constructor.IsPublicAccessLevel() ? base.VisitNew(node) : Find(node);
        }

        protected sealed override Expression VisitMember(MemberExpression node)
        {
            return node.Member.IsPublicAccessLevel() ? base.VisitMember(node) : Find(node);
        }

        protected sealed override Expression VisitMemberInit(MemberInitExpression node)
        {
            // Returned without visiting children, so nothing inside an initialiser or binding is
            // inspected further.
            return Find(node);
        }
        protected sealed override MemberAssignment VisitMemberAssignment(MemberAssignment node)
        {
            return Find(node);
        }
        protected sealed override MemberBinding VisitMemberBinding(MemberBinding node)
        {
            return Find(node);
        }
        protected sealed override MemberListBinding VisitMemberListBinding(MemberListBinding node)
        {
            return Find(node);
        }
        protected sealed override MemberMemberBinding VisitMemberMemberBinding(MemberMemberBinding node)
        {
            return Find(node);
        }

        protected sealed override Expression VisitDynamic(DynamicExpression node)
        {
            return Find(node);
        }

        protected sealed override Expression VisitExtension(Expression node)
        {
            return Find(node);
        }
        #endregion
    }
}
