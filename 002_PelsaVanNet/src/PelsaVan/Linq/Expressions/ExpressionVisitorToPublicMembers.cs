/*
 * Rewrites a tree so it avoids non-public code by evaluating such parts ahead of time. After its
 * children are visited, a subtree whose type the predicate accepts, which reaches non-public code
 * and has no free parameters, is replaced by a constant; a reference-typed member access whose
 * value is null becomes a typed null constant. Each replacement is logged to the writer as the old
 * text, any member description and the new text.
 */
using PelsaVan.Reflection;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace PelsaVan.Linq.Expressions
{
    internal class ExpressionVisitorToPublicMembers : ExpressionVisitor
    {
        readonly Predicate<Type> _is_changable;
        readonly System.IO.TextWriter _inform_change;
        readonly ExpressionVisitPrivateMemberSearcher _private_member_searcher = new ExpressionVisitPrivateMemberSearcher();

        /// <summary>
        /// 构造表达式仅访问器
        /// </summary>
        public ExpressionVisitorToPublicMembers(System.IO.TextWriter informChange, Predicate<Type> isChangable)
        {
            _inform_change = informChange;
            _is_changable = isChangable;
        }

        #region override
        public sealed override Expression Visit(Expression node)
        {
            if (node == null) return node;

            node = base.Visit(node);
            // Bottom-up order means inner subtrees are folded first; free parameters rule folding
            // out because their values are unknown until the lambda runs.
            if (_is_changable(node.Type) && _private_member_searcher.VisitContains(node) && node.ContainsFreeParameter() == false)
            {
                _inform_change.Write("[" + node.ToFormulationText(ExpressionFormats.None) + "] " + TypeInference.Cash(node.GetMember()).IfNotNull(member => member.GetDescription() + " ", ""));
                node = node.ToConst();
                _inform_change.WriteLine(">>> [" + node.ToFormulationText(ExpressionFormats.None) + "]");
                return node;
            }

            return node;
        }

        protected sealed override Expression VisitMember(MemberExpression node)
        {
            if (node == null) return base.VisitMember(node);

            if ((node.Type.IsInterface || node.Type.IsClass) && node.ContainsFreeParameter() == false)
            {
                // Only a null value is replaced; a non-null value is left to the normal visit.
                if (node.ToValue() == null)
                {
                    {
                        var node_ = Expression.Constant(null, node.Type);
                        _inform_change.WriteLine("[" + node.ToFormulationText(ExpressionFormats.None) + "] " + TypeInference.Cash(node.GetMember()).IfNotNull(member => member.GetDescription() + " ", "") + ">>> [" + node_.ToFormulationText(ExpressionFormats.None) + "]");
                        return node_;
                    }
                }
            }

            return base.VisitMember(node);
        }
        #endregion
    }
}
