using System;
using System.Linq.Expressions;

namespace PelsaVan.Linq.Expressions
{
    class ExpressionVisitNodeEditer : ExpressionVisitor
    {
        protected override Expression VisitUnary(UnaryExpression node)
        {
            if (node.NodeType == ExpressionType.Not && node.Method != null && node.Method.Name.Contains(ExpressionType.OnesComplement.ToString()))
            {
                var resultNode = Expression.OnesComplement(node.Operand, node.Method);
                return resultNode;
            }
            var oldResultNode = base.VisitUnary(node);
            return oldResultNode;
        }
    }
}
