/*
 * Reports whether one given expression instance occurs in a tree, matching nodes by reference so
 * an equal-looking but separate node does not count.
 */
using System.Linq.Expressions;

namespace PelsaVan.Linq.Expressions
{
    internal class ExpressionVisitExpressionSearcher : ExpressionVisitSearcher
    {
        readonly Expression _search_ex;

        public ExpressionVisitExpressionSearcher(Expression searchEx)
        {
            _search_ex = searchEx;
        }

        #region override
        public override Expression Visit(Expression node)
        {
            return ReferenceEquals(node, _search_ex) ? Find(node) : base.Visit(node);
        }
        #endregion
    }
}
