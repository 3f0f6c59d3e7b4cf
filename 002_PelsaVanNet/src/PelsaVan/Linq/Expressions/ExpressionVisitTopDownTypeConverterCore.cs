/*
 * Base for the per-destination-type converters of ExpressionVisitBottomUpReplacer. Each instance
 * works top-down and coerces whole subtrees to one type, Destination. Being nested, it reaches the
 * owner's private maps, ChangeHash and failure flag, so its conversions and the owner's rewrite
 * share one state. Derived overrides run under its sealed Visit, which enforces the final type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using PelsaVan.Reflection;

namespace PelsaVan.Linq.Expressions
{
    partial class ExpressionVisitBottomUpReplacer
    {
        internal abstract class ExpressionVisitTopDownTypeConverterCore : ExpressionVisitor
        {
            private readonly Type _to;
            private readonly ExpressionVisitBottomUpReplacer _owner;
            private readonly Func<FundamentalFunction, Delegate> _get_delegate;

            protected ExpressionVisitTopDownTypeConverterCore(Type to, ExpressionVisitBottomUpReplacer owner)
            {
                Checker.ArgumentNotNull(to, 1, null);
                Checker.ArgumentNotNull(owner, 1, null);
                _to = to;
                _owner = owner;
                // Finds the single generic
                // OperationInfoConverter.ToDelegate<T>(FundamentalFunction) that returns Delegate,
                // and wraps a call to it, closed over object, in a lambda given to
                // ModuleInfo.GetMethod. Single throws unless exactly one method matches.
                var method = ModuleInfo.GetMethod(
                    Expression.Lambda<Func<object>>(
                            Expression.Call(null,
                                typeof(OperationInfoConverter).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly).Single(
                                    m => m.Name == nameof(OperationInfoConverter.ToDelegate) &&
                                         m.IsGenericMethodDefinition &&
                                         m.IsStatic &&
                                         m.GetGenericArguments().Length == 1 &&
                                         m.GetParameters().Length == 1 &&
                                         m.ReturnType == typeof (Delegate) &&
                                         m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new [] {typeof(FundamentalFunction)}))
                                    .MakeGenericMethod(typeof(object)),
                                Expression.Constant(FundamentalFunction.Add))));
                // ChangeGenerics is applied with Destination, and GetDelegate then calls the
                // resulting method with the requested operation.
                _get_delegate = ExpressionForDelegates.ToDelegate<Func<FundamentalFunction, Delegate>>(
                    method.ChangeGenerics(new[] { Destination }), null, new object[0]);
            }

            protected Type Destination => _to;

            protected ExpressionVisitBottomUpReplacer Owner => _owner;

            public Delegate GetDelegate(FundamentalFunction operation) => _get_delegate(operation);

            /// <summary>
            /// Uses the owner's cached converter for dest, so nested conversions share the same
            /// instances and failure flag.
            /// </summary>
            protected Expression ConvertTo(Expression node, Type dest)
            {
                var rn = _owner.GetTypeConverter(dest).Visit(node);
                return rn;
            }

            protected int ChangeHash => _owner.ChangeHash;

            protected ParameterExpression Remove(ParameterExpression parameter) => _owner.Remove(parameter);

            protected LabelTarget Remove(LabelTarget label) => _owner.Remove(label);

            /// <summary>
            /// Add and Remove forward to the owner's maps. Add keeps the first-wins rule, so
            /// callers should use its return value.
            /// </summary>
            protected ParameterExpression Add(ParameterExpression parameter, ParameterExpression newParameter)
            {
                var rn = _owner.Add(parameter, newParameter);
                return rn;
            }

            protected LabelTarget Add(LabelTarget label, LabelTarget newLabel)
            {
                var rn = _owner.Add(label, newLabel);
                return rn;
            }

            /// <summary>
            /// Null nodes and nodes already of the destination type are returned without
            /// descending. Otherwise the derived overrides run first. If the result still has
            /// another type, an Expression.Convert is tried, and any remaining mismatch or earlier
            /// failure marks the owner failed and returns the original node. For example, if the
            /// overrides leave an int node under a long converter, Convert wraps it as long and the
            /// check passes.
            /// </summary>
            public sealed override Expression Visit(Expression node)
            {
                if (node == null || CheckConverted(node))
                    return node;
                var rn = base.Visit(node);
                if (!CheckConverted(rn))
                    rn = ExpressionValueConvert(rn);
                if (_owner.FaultToConvert || !CheckConverted(rn))
                {
                    _owner._missing = true;
                    return node;
                }
                return rn;
            }

            /// <summary>
            /// Requires an exact type match; a subtype of Destination does not count and gets
            /// wrapped in Convert.
            /// </summary>
            private bool CheckConverted(Expression node) => node.Type == Destination;

            /// <summary>
            /// An InvalidOperationException from Expression.Convert means no conversion exists; the
            /// unchanged node then fails the caller's check.
            /// </summary>
            private Expression ExpressionValueConvert(Expression node)
            {
                try
                {
                    return Expression.Convert(node, Destination);
                }
                catch (InvalidOperationException)
                {
                }
                return node;
            }
        }
    }
}
