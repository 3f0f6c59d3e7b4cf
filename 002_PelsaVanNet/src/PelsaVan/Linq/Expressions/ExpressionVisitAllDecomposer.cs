using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelsaVan.Linq.Expressions
{
    internal class ExpressionVisitAllDecomposer : ExpressionVisitDecomposer<Expression>
    {
        public sealed override Expression Visit(Expression node)
        {
            // Added before the children are visited, so items come out in pre-order.
            if (node != null) DecomposedItems.AddLast(node);
            return base.Visit(node);
        }
    }

    internal class ExpressionVisitFreeParameterDecomposer : ExpressionVisitDecomposer<ParameterExpression>
    {
        protected sealed override Expression VisitParameter(ParameterExpression node)
        {
            DecomposedItems.AddLast(node);
            return base.VisitParameter(node);
        }

        protected sealed override Expression VisitLambda<T>(Expression<T> node)
        {
            // The null entry marks where this lambda's items start. Its own parameters found after
            // the mark are dropped, leaving only free ones.
            var stand = DecomposedItems.AddLast((ParameterExpression)null);
            base.VisitLambda(node);
            foreach (var node_ in stand.AfterAllItems())
                if (node.Parameters.Contains(node_.Value)) node_.Remove();
            stand.Remove();
            return node;
        }
    }
}
