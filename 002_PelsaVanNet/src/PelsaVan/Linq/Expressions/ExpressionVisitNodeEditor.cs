/*
 * Rewrites Not nodes whose operator method's name contains "OnesComplement" as OnesComplement
 * nodes with the same operand and method; every other unary node is passed to the base visitor.
 */
using System;
using System.Linq.Expressions;

namespace PelsaVan.Linq.Expressions
{
    class ExpressionVisitNodeEditor : ExpressionVisitor
    {
        protected override Expression VisitUnary(UnaryExpression node)
        {
            if (node.NodeType == ExpressionType.Not && node.Method != null && node.Method.Name.Contains(ExpressionType.OnesComplement.ToString()))
            {
                return Expression.OnesComplement(node.Operand, node.Method);
            }
            return base.VisitUnary(node);
        }
    }
}
