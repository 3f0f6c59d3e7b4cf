/*
 * Turns self-calls in tail position of a lambda into a loop. The visitor follows only tail
 * positions: the last expression of a block, branches of conditionals and switches, try and catch
 * bodies, and loop breaks. An invocation of the call target there becomes assignments to the
 * lambda's parameters; any other tail value becomes a return to a new label. VisitStart wraps the
 * body in a loop whose break label is that return label, so an assignment falls through and reruns
 * the body with new arguments, while a return leaves with the result.
 */
using PelsaVan.Linq.Expressions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace PelsaVan.Linq.Expressions
{
    internal class ExpressionVisitTailCall : ExpressionVisitorSingle
    {
        #region private
        /// <summary>
        /// Rewrites a goto to one loop's break label as a tail value of the lambda, because the
        /// value carried out of a loop in tail position is what the lambda returns.
        /// </summary>
        private class VisitLoopBreak : ExpressionVisitor
        {
            readonly ExpressionVisitTailCall _owner;
            readonly LabelTarget _break;

            public VisitLoopBreak(LoopExpression node, ExpressionVisitTailCall owner)
            {
                _owner = owner;
                _break = node.BreakLabel;
            }

            #region override
            protected override Expression VisitGoto(GotoExpression node)
            {
                return ReferenceEquals(node.Target, _break) ? _owner.VisitToReturn(Visit(node.Value)) : base.VisitGoto(node);
            }
            #endregion
        }
        #endregion

        readonly Expression _call_target;
        readonly ReadOnlyCollection<ParameterExpression> _parameters;
        readonly LabelTarget _return_label;
        /// <summary>
        /// Set once any invocation is rewritten; while it stays false, VisitStart gives back the
        /// original lambda.
        /// </summary>
        bool _convert_invocation = false;

        private ExpressionVisitTailCall(LambdaExpression node, Expression callTarget)
        {
            Checker.ArgumentNotNull(node, 1, null);
            Checker.ArgumentNotNull(callTarget, 1, null);

            _call_target = callTarget;
            _parameters = node.Parameters;
            _return_label = Expression.Label(node.ReturnType, "return");
        }

        #region override
        /// <summary>
        /// 访问子节点
        /// </summary>
        /// <param name="node">节点</param>
        /// <returns></returns>
        protected override sealed bool VisitChildren(ref Expression node)
        {
            return false;
        }

        /// <summary>
        /// 访问子节点对象
        /// </summary>
        /// <param name="node">节点</param>
        /// <returns></returns>
        protected override sealed bool VisitChildrenObject(object node)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// 访问开始
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="callTarget">调用对象</param>
        /// <param name="name">名</param>
        /// <returns></returns>
        public static LambdaExpression VisitStart(LambdaExpression node, Expression callTarget, string name)
        {
            ExpressionVisitTailCall visitor = new ExpressionVisitTailCall(node, callTarget);
            Expression body = visitor.Visit(node.Body);
            if (visitor._convert_invocation == false) return node;

            body = Expression.Loop(body, visitor._return_label);
            // The new lambda keeps the original delegate type and parameters and is marked for
            // tail calls.
            var lambda = Expression.Lambda(node.Type, body, name, true, node.Parameters);
            return lambda;
        }

        public Expression VisitToReturn(Expression node)
        {
            if (node == null) return null;

            var result = base.Visit(node);
            // An unchanged result holds no rewritten self-call, so it is the final value and jumps
            // out of the loop; a changed one already carries its own assignments or returns.
            if (object.ReferenceEquals(result, node)) result = Expression.Return(_return_label, result, node.Type);
            return result;
        }

        #region override
        protected override Expression VisitInvocation(InvocationExpression node)
        {
            if (Equals(node.Expression, _call_target) == false) return node;

            var exps = (from assign in node.Arguments.Select((arg, i) =>
                        {
                            // An argument that is already its own parameter needs no assignment;
                            // for f(a, b + 1) with parameters (a, b) only b = b + 1 remains.
                            if (ReferenceEquals(arg, _parameters[i])) return null;
                            return Expression.Assign(_parameters[i], arg);
                        })
                        where assign != null
                        select assign).ToArray();
            this._convert_invocation = true;

            switch (exps.Length)
            {
                case 0: return Expression.Empty();
                case 1: return exps[0];
                default:
                    var temps = exps.Select(exp => Expression.Variable(exp.Type)).ToArray();
                    // Several assignments go through temporaries so every argument is read before
                    // any parameter changes: for f(b, a) with parameters (a, b), a = b then b = a
                    // would leave both holding b's old value, whereas staging both first swaps
                    // them.
                    return Expression.Block(temps, exps.Select((exp, i) => Expression.Assign(temps[i], exp.Right)).Concat(exps.Select((exp, i) => Expression.Assign(exp.Left, temps[i]))));
            }
        }

        protected override Expression VisitBlock(BlockExpression node)
        {
            var last_index = node.Expressions.Count - 1;
            // Only the last expression is in tail position, so earlier ones are kept as they are.
            var last_body = VisitToReturn(node.Expressions[last_index]);
            if (ReferenceEquals(last_body, node.Expressions[last_index])) return node;

            var exps = node.Expressions.Take(last_index);
            var vars = node.Variables.AsEnumerable();
            var last_body_as_block = last_body as BlockExpression;
            // A rewritten last expression that is itself a block is flattened into this one,
            // merging its variables.
            if (last_body_as_block != null)
            {
                exps = exps.Concat(last_body_as_block.Expressions);
                vars = vars.Concat(last_body_as_block.Variables);
            }
            else exps = exps.ConcatItem(last_body);
            return Expression.Block(vars, exps);
        }

        protected override Expression VisitLoop(LoopExpression node)
        {
            // A loop's breaks become tail values of the lambda; self-calls inside the loop body
            // are not converted.
            var ret = new VisitLoopBreak(node, this).Visit(node);
            return ret;
        }

        protected override Expression VisitConditional(ConditionalExpression node)
        {
            var ret = node.Update(node.Test, VisitToReturn(node.IfTrue), VisitToReturn(node.IfFalse));
            return ret;
        }

        protected override Expression VisitSwitch(SwitchExpression node)
        {
            var ret = node.Update(node.SwitchValue, node.Cases.Select(@case => @case.Update(@case.TestValues, VisitToReturn(@case.Body))), VisitToReturn(node.DefaultBody));
            return ret;
        }

        protected override Expression VisitTry(TryExpression node)
        {
            // Tries with finally or fault blocks are returned unchanged, so no self-call inside
            // them is converted.
            if (node.Finally != null || node.Fault != null) return node;
            var ret = node.Update(VisitToReturn(node.Body), node.Handlers.Select(@catch => @catch.Update(@catch.Variable, @catch.Filter, VisitToReturn(@catch.Body))), VisitToReturn(node.Finally), VisitToReturn(node.Fault));
            return ret;
        }
        #endregion
    }
}
