/*
 * Searches an expression tree for a node whose member, as returned by GetMember, makes a
 * caller-supplied checker return a non-null item. That item is recorded through Find and the
 * search is marked as found; otherwise descent continues into the node's children. The keyed
 * variant also hands the checker the node itself.
 */
using PelsaVan.Reflection;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace PelsaVan.Linq.Expressions
{
    internal class ExpressionVisitMemberSearcher<T> : ExpressionVisitItemSearcher<T> where T : class
    {
        readonly Func<MemberInfo, T> _checker;

        public ExpressionVisitMemberSearcher(Func<MemberInfo, T> checker)
        {
            Checker.ArgumentNotNull(checker, 1, null);

            _checker = checker;
        }

        #region override
        public sealed override Expression Visit(Expression node)
        {
            var member = TypeInference.Cash(node.GetMember());
            return TypeInference.Cash(member.IfNotNull(_checker, default(T))).IfNotNull(item => Find(node, item), () => base.Visit(node));
        }
        #endregion
    }

    internal class ExpressionVisitMemberSearcherWithKey<T> : ExpressionVisitItemSearcher<T> where T : class
    {
        readonly Func<MemberInfo, Expression, T> _checker;

        public ExpressionVisitMemberSearcherWithKey(Func<MemberInfo, Expression, T> checker)
        {
            Checker.ArgumentNotNull(checker, 1, null);

            _checker = checker;
        }

        #region override
        public sealed override Expression Visit(Expression node)
        {
            var member = TypeInference.Cash(node.GetMember());
            // Same flow as the plain searcher, but the node is passed along so the checker can
            // judge the member by the expression that uses it.
            return TypeInference.Cash(member.IfNotNull(member_ => _checker(member_, node), default(T))).IfNotNull(item => Find(node, item), () => base.Visit(node));
        }
        #endregion
    }
}
