/*
 * Rewrites an expression tree bottom-up by substituting nodes, parameters and label targets from
 * three identity-keyed maps. It then repairs each parent whose children came back with a different
 * type. Each override visits its children first. When a child's type changed, it either rebuilds
 * the node around a matching member, delegate or common type, or asks a cached per-type converter
 * from GetTypeConverter to coerce sibling parts to the new type. The converters share this
 * object's maps and failure flag. The first failure sets _missing; after that this visitor's Visit
 * returns its input unchanged and the overrides fall back to the original node, so callers should
 * check FaultToConvert after visiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using PelsaVan.Reflection;

namespace PelsaVan.Linq.Expressions
{
    partial class ExpressionVisitBottomUpReplacer : ExpressionVisitor, IEqualityComparer<Expression>, IEqualityComparer<LabelTarget>
    {
        /// <summary>
        /// Failure flag, set here or by a nested converter through _owner._missing; nothing in this
        /// class clears it, so once set every later Visit short-circuits.
        /// </summary>
        private bool _missing;

        public bool FaultToConvert => _missing;

        /// <summary>
        /// Maps an original label target to its replacement; filled by Add, read by
        /// VisitLabelTarget and taken out by Remove.
        /// </summary>
        private readonly IDictionary<LabelTarget, LabelTarget> _label_list;
        /// <summary>
        /// Whole-node replacements; Visit checks this map before descending, so a matched node's
        /// subtree is never visited.
        /// </summary>
        private readonly IDictionary<Expression, Expression> _exchange_list;
        /// <summary>
        /// Parameter replacements; lookups in VisitParameterCore do not remove entries, so every
        /// occurrence of a parameter is rewritten, including its declaration in a lambda's
        /// parameter list.
        /// </summary>
        private readonly IDictionary<ParameterExpression, ParameterExpression> _parameter_list;

        /// <summary>
        /// Hashing uses the key's own GetHashCode, paired with ReferenceEquals below, so two
        /// structurally identical nodes are still separate keys; a null key hashes to 0.
        /// </summary>
        int IEqualityComparer<LabelTarget>.GetHashCode(LabelTarget obj) => obj?.GetHashCode() ?? 0;

        int IEqualityComparer<Expression>.GetHashCode(Expression obj) => obj?.GetHashCode() ?? 0;

        public bool Equals(LabelTarget x, LabelTarget y) => ReferenceEquals(x, y);

        public bool Equals(Expression x, Expression y) => ReferenceEquals(x, y);

        /// <summary>
        /// Compares only result types, by Type reference: two nulls match, while a null x with a
        /// non-null y does not. Used throughout to detect whether visiting changed a child's type,
        /// not whether the child itself was replaced.
        /// </summary>
        public static bool TypeEquals(Expression x, Expression y) =>
            x != null ? ReferenceEquals(x.Type, y.Type) : (y == null);

        /// <summary>
        /// Elements are paired with Zip, so only the shared prefix of the two sequences is
        /// compared; three visited arguments against three originals give three checks.
        /// </summary>
        public static bool TypeEquals(IEnumerable<Expression> x, IEnumerable<Expression> y) =>
            Enumerable2.All(x.Zip(y, TypeEquals));

        private IDictionary<LabelTarget, LabelTarget> LabelChangeList => _label_list;

        private IDictionary<Expression, Expression> ChangeList => _exchange_list;

        private IDictionary<ParameterExpression, ParameterExpression> ParameterChangeList => _parameter_list;

        /// <summary>
        /// Packs both map sizes into one int; for example, 2 parameters and 3 labels give 2
        /// &lt;&lt; 16 | 3 = 131075. Converters read it through their own ChangeHash.
        /// </summary>
        private int ChangeHash => _parameter_list.Count << 16 | _label_list.Count;


        /// <summary>
        /// Take-and-delete lookup: returns the registered replacement and drops the mapping, or
        /// returns the label itself when none exists; null passes through. Converters reach it
        /// through their Remove.
        /// </summary>
        private LabelTarget Remove(LabelTarget label)
        {
            if (label != null && _label_list.ContainsKey(label))
            {
                var key = label;
                label = _label_list[key];
                _label_list.Remove(key);
            }
            return label;
        }

        /// <summary>
        /// Same take-and-delete lookup for whole-node replacements; node is used directly as a
        /// dictionary key, so it must be non-null.
        /// </summary>
        private Expression Remove(Expression node)
        {
            if (_exchange_list.ContainsKey(node))
            {
                var key = node;
                node = _exchange_list[key];
                _exchange_list.Remove(key);
            }
            return node;
        }

        /// <summary>
        /// Parameter counterpart; after this call later visits see the parameter as unmapped.
        /// </summary>
        private ParameterExpression Remove(ParameterExpression parameter)
        {
            if (_parameter_list.ContainsKey(parameter))
            {
                var key = parameter;
                parameter = _parameter_list[key];
                _parameter_list.Remove(key);
            }
            return parameter;
        }

        /// <summary>
        /// First registration wins: if parameter is already mapped, the existing replacement is
        /// returned and newParameter is discarded, so callers must use the return value. For
        /// example, Add(p, q) then Add(p, r) returns q both times.
        /// </summary>
        public ParameterExpression Add(ParameterExpression parameter, ParameterExpression newParameter)
        {
            if (_parameter_list.ContainsKey(parameter))
                return _parameter_list[parameter];
            _parameter_list.Add(parameter, newParameter);
            return newParameter;
        }

        /// <summary>
        /// Label counterpart with the same first-wins rule.
        /// </summary>
        public LabelTarget Add(LabelTarget label, LabelTarget newLabel)
        {
            if (_label_list.ContainsKey(label))
                return _label_list[label];
            _label_list.Add(label, newLabel);
            return newLabel;
        }

        /// <summary>
        /// One converter per destination type, created lazily and reused for the life of this
        /// replacer.
        /// </summary>
        private readonly IDictionary<Type, ExpressionVisitTopDownTypeConverter> _type_converter =
            new Dictionary<Type, ExpressionVisitTopDownTypeConverter>();

        /// <summary>
        /// Each converter receives this as its owner, which is how converters share the maps and
        /// the failure flag.
        /// </summary>
        public ExpressionVisitTopDownTypeConverter GetTypeConverter(Type dest)
        {
            Checker.ArgumentNotNull(dest, 1, null);
            if (!_type_converter.ContainsKey(dest))
                _type_converter[dest] = new ExpressionVisitTopDownTypeConverter(dest, this);
            return _type_converter[dest];
        }


        /// <summary>
        /// This object is the comparer for all three maps. It also fits the ParameterExpression map
        /// because IEqualityComparer&lt;in T&gt; is contravariant, so the Expression comparer
        /// applies there.
        /// </summary>
        public ExpressionVisitBottomUpReplacer()
        {
            _label_list = new Dictionary<LabelTarget, LabelTarget>(this);
            _exchange_list = new Dictionary<Expression, Expression>(this);
            _parameter_list = new Dictionary<ParameterExpression, ParameterExpression>(this);
        }

        /// <summary>
        /// Once a failure is recorded, nothing more is rewritten. A node found in the expression
        /// map is returned as its replacement, without visiting either the old subtree or the
        /// replacement.
        /// </summary>
        public override Expression Visit(Expression node)
        {
            if (FaultToConvert) return node;
            if (node != null && _exchange_list.TryGetValue(node, out Expression result))
                return result;
            return base.Visit(node);
        }

        #region override

        /// <summary>
        /// Looks up a parameter without removing the mapping; unmapped parameters come back
        /// unchanged. VisitParameter and VisitLambda's parameter list both use it.
        /// </summary>
        private ParameterExpression VisitParameterCore(ParameterExpression node)
        {
            if (_parameter_list.TryGetValue(node, out ParameterExpression result))
                return result;
            return node;
        }

        protected override Expression VisitParameter(ParameterExpression node) => VisitParameterCore(node);

        /// <summary>
        /// A loop's break and continue labels may be null, hence the guard.
        /// </summary>
        protected override LabelTarget VisitLabelTarget(LabelTarget node)
        {
            if (node != null && _label_list.TryGetValue(node, out LabelTarget result))
                return result;
            return node;
        }

        protected override Expression VisitGoto(GotoExpression node)
        {
            var target = VisitLabelTarget(node.Target);
            var expression = Visit(node.Value);
            // Fast path: the target is unmapped and the value's type did not change.
            if (Equals(target, node.Target) && TypeEquals(expression, node.Value))
                return node.Update(target, expression);
            // A value whose type differs from the possibly retyped target is coerced by the
            // converter for the target's type.
            if (expression != null && expression.Type != target.Type)
            {
                expression = GetTypeConverter(target.Type).Visit(expression);
            }
            if (FaultToConvert)
                return node;
            return node.Update(target, expression);
        }

        protected override Expression VisitLabel(LabelExpression node)
        {
            var target = VisitLabelTarget(node.Target);
            // When the mapped target's type differs from the label's original type, the default
            // value is handed to the converter for the target type instead of this visitor, so it
            // ends up with the label's new type.
            var defaultvalue = target.Type != node.Type
                                  ? GetTypeConverter(target.Type).Visit(node.DefaultValue)
                                  : Visit(node.DefaultValue);
            if (FaultToConvert)
                return node;
            return node.Update(target, defaultvalue);
        }

        /// <summary>
        /// Iterates to a fixed point, because the loop's body type and its break label's type must
        /// agree. A retyped body forces a retyped break label, and a retyped break label forces the
        /// body to be converted again.
        /// </summary>
        protected override Expression VisitLoop(LoopExpression node)
        {
            var break_label = node.BreakLabel;
            var continue_label = node.ContinueLabel;
            var body = node.Body;
            var bodyx = body;
            var breakx = break_label;
            // Each round revisits labels and body. For example, if the body goes from int to long,
            // round one sees the body type change and asks the long converter for a long break
            // label; round two finds the body type stable and stops if the label did not move
            // again.
            while (true)
            {
                break_label = VisitLabelTarget(break_label);
                continue_label = VisitLabelTarget(continue_label);
                body = Visit(body);
                // Expression.Loop requires a void continue label, so a retyped one ends the
                // rewrite as a failure.
                if (FaultToConvert || continue_label != null && continue_label.Type != typeof(void))
                {
                    _missing = true;
                    return node;
                }
                else if (!TypeEquals(body, bodyx))
                {
                    break_label = GetTypeConverter(body.Type).VisitLabelTargetConvert(break_label);
                }
                else
                {
                    // Stable when there is no break label or it is the same label as last round; a
                    // label that changed on its own instead pulls the body to its type.
                    if (break_label == null || ReferenceEquals(break_label, breakx))
                        break;
                    else
                        body = GetTypeConverter(break_label.Type).Visit(body);
                }
                bodyx = body;
                breakx = break_label;
            }
            // A body with a new type is rebuilt through Expression.Loop; otherwise Update returns
            // the same node when nothing changed.
            if (!TypeEquals(body, node.Body))
                 return Expression.Loop(body, break_label, continue_label);
            return node.Update(break_label, continue_label, body);
        }

        protected override Expression VisitConditional(ConditionalExpression node)
        {
            var test = Visit(node.Test);
            var @true = Visit(node.IfTrue);
            var @false = Visit(node.IfFalse);
            // The test is coerced back to its original type; an InvalidOperationException from
            // Expression.Convert means no conversion exists, and the rewrite fails.
            if (!TypeEquals(test, node.Test))
                try
                {
                    test = Expression.Convert(test, node.Test.Type);
                }
                catch (InvalidOperationException)
                {
                    _missing = true;
                    return node;
                }
            // Both branches must share a type. A retyped true branch wins and the false branch is
            // converted to it, even if the false branch also changed; otherwise a retyped false
            // branch pulls the true branch along.
            if (!TypeEquals(@true, node.IfTrue))
            {
                @false = GetTypeConverter(@true.Type).Visit(@false);
                if (FaultToConvert)
                    return node;
                return Expression.Condition(test, @true, @false);
            }
            else if (!TypeEquals(@false, node.IfFalse))
            {
                @true = GetTypeConverter(@false.Type).Visit(@true);
                if (FaultToConvert)
                    return node;
                return Expression.Condition(test, @true, @false);
            }
            return node.Update(test, @true, @false);
        }

        /// <summary>
        /// Operators without a user method, or that ToFundamentalFunction reports as binary, are
        /// rebuilt around the new operand type. Operators bound to another method are treated like
        /// a two-argument call through VisitMemberTemplate.
        /// </summary>
        protected override Expression VisitBinary(BinaryExpression node)
        {
            var function = node.ToFundamentalFunction();
            if (function.IsBinary() || node.Method == null)
            {
                var left = Visit(node.Left);
                var right = Visit(node.Right);
                bool lcc = !TypeEquals(left, node.Left);
                bool rcc = !TypeEquals(right, node.Right);
                if (!FaultToConvert)
                    if (lcc || rcc)
                    {
                        // The left side's new type takes precedence. For example, in int + int
                        // where left becomes long, the long converter supplies the delegate for
                        // the operation, both sides go through that converter, and MakeBinary
                        // binds to the delegate's public method.
                        var type = lcc ? left.Type : right.Type;
                        var deleg = GetTypeConverter(type).GetDelegate(function);
                        // When there is no delegate for the operation in the new type, control
                        // falls through to the failure at the end.
                        if (deleg != null)
                        {
                            left = GetTypeConverter(type).Visit(left);
                            right = GetTypeConverter(type).Visit(right);
                            if (!FaultToConvert)
                                return Expression.MakeBinary(node.NodeType, left, right, node.IsLiftedToNull, deleg.GetPublicMethod());
                        }
                    }
                    else
                        return node.Update(left, node.Conversion, right);
            }
            else if (node.Method != null)
            {
                // A null from the template means failure, which is already recorded, so the
                // original node is returned.
                return VisitMemberTemplate<MethodInfo, BinaryExpression>(node.Method,
                    null,
                    new[]
                    {
                        node.Left,
                        node.Right
                    },
                    (method, instance, args) =>
                    {
                        return Expression.MakeBinary(node.NodeType,
                                                     args[0],
                                                     args[1],
                                                     node.IsLiftedToNull,
                                                     method);
                    },
                    (instance, args) => node.Update(args[0], null, args[1])) ?? node;
            }
            // Reached when a changed operand type has no matching operator delegate, when a
            // conversion failed, or when failure was already set.
            _missing = true;
            return node;
        }

        protected override Expression VisitUnary(UnaryExpression node)
        {
            var function = node.ToFundamentalFunction();
            // Mirrors VisitBinary for a single operand.
            if (function.IsUnary() || node.Method == null)
            {
                var operand = Visit(node.Operand);
                if (!FaultToConvert)
                    if (!TypeEquals(operand, node.Operand))
                    {
                        // The rebuilt operator's result type is the operand's new type.
                        var deleg = GetTypeConverter(operand.Type).GetDelegate(function);
                        if (deleg != null)
                            return Expression.MakeUnary(node.NodeType, operand, operand.Type, deleg.GetPublicMethod());
                    }
                    else return node.Update(operand);
            }
            else if (node.Method != null)
            {
                return VisitMemberTemplate<MethodInfo, UnaryExpression>(node.Method,
                    null,
                    new[]
                    {
                        node.Operand
                    },
                    (method, instance, args) =>
                    {
                        // The result type follows the replacement method's return type.
                        return Expression.MakeUnary(node.NodeType, args[0], method.ReturnType, method);
                    },
                    (instance, args) => node.Update(args[0])) ?? node;
            }
            _missing = true;
            return node;
        }

        /// <summary>
        /// Shared engine for nodes bound to a member. It visits the instance and arguments, and
        /// while their types keep changing it asks ChangeMemberType for a member whose signature
        /// fits the new types. It then converts the instance to that member's declaring type and
        /// the arguments to its parameter types, and visits again. It returns null on failure,
        /// which callers map back to the original node; when nothing changed type, updateExpression
        /// rebuilds the node with the old member.
        /// </summary>
        private TResult VisitMemberTemplate<T, TResult>(T memberDefault,
                                                         Expression instanceObject,
                                                         IList<Expression> argumentsObject,
                                                         Func<T, Expression, IList<Expression>, TResult> makeExpression,
                                                         Func<Expression, IList<Expression>, TResult> updateExpression,
                                                         Func<Expression, IList<Expression>, TResult> makeExpressionWithoutMember = null)
            where T : MemberInfo
            where TResult : class
        {
            var instance = instanceObject;
            var arguments = argumentsObject;
            var member = memberDefault;
            var ins_from = instance;
            var args = arguments;
            // The loop ends once a round leaves every type exactly as the previous round left it.
            while (true)
            {
                instance = Visit(instance);
                arguments = arguments?.Select(Visit).ToArray();
                if (FaultToConvert)
                    return null;
                else if (TypeEquals(instance, ins_from) && (arguments == null || TypeEquals(arguments, args))) break;
                ins_from = instance;
                args = arguments;
                if (member != null)
                {
                    // Positions whose type still matches the original are passed as null, so only
                    // changed positions constrain the lookup. For example, a two-argument call
                    // whose second argument became long passes { null, long }.
                    member = member.ChangeMemberType(TypeEquals(instance, instanceObject) ? null : instance.Type,
                        null,
                        arguments?.Zip(argumentsObject,
                                       (arg, from) => TypeEquals(arg, from) ? null : arg.Type)
                                  .ToArray());

                    if (member == null)
                    {
                        _missing = true;
                        return null;
                    }
                    else if (!member.IsStatic() && instance != null)
                        instance = GetTypeConverter(member.DeclaringType).Visit(instance);
                }
                else
                {
                    // Without a member there is nothing to re-resolve, so the fallback builder is
                    // used once and its result returned directly.
                    if (makeExpressionWithoutMember == null)
                        return null;
                    var rn = makeExpressionWithoutMember(instance, arguments);
                    if (rn == null)
                        _missing = true;
                    return rn;
                }
                // Arguments are coerced to the new member's parameter types before the next round
                // checks them again.
                if (arguments != null)
                    arguments = arguments.Zip(member.GetParameterTypes(),
                                  (arg, param) => GetTypeConverter(param).Visit(arg)).ToArray();
            }
            // Only a member swapped by ChangeMemberType goes through makeExpression; an unchanged
            // member keeps the node's Update.
            if (member != memberDefault)
                return makeExpression(member, instance, arguments);
            return updateExpression(instance, arguments);
        }

        /// <summary>
        /// Static calls have a null Object, which TypeEquals treats as unchanged.
        /// </summary>
        protected override Expression VisitMethodCall(MethodCallExpression node)
            => VisitMemberTemplate<MethodInfo, MethodCallExpression>(node.Method,
                node.Object,
                node.Arguments,
                (method, instance, args) => Expression.Call(instance, method, args),
                (instance, args) => node.Update(instance, args)) ?? node;

        /// <summary>
        /// Constructors that also bind members are not re-resolved here and fail outright.
        /// </summary>
        protected override Expression VisitNew(NewExpression node)
        {
            if (node.Members != null && node.Members.Count > 0)
            {
                _missing = true;
                return node;
            }
            return VisitMemberTemplate<ConstructorInfo, NewExpression>(node.Constructor,
                null,
                node.Arguments,
                (ctor, instance, args) => Expression.New(ctor, args),
                (instance, args) => node.Update(args)) ?? node;
        }

        /// <summary>
        /// An indexer without a PropertyInfo is array indexing. It is rebuilt with ArrayAccess only
        /// when every index is int; otherwise null marks failure.
        /// </summary>
        protected override Expression VisitIndex(IndexExpression node)
            => VisitMemberTemplate<PropertyInfo, Expression>(node.Indexer,
                node.Object,
                node.Arguments,
                (property, instance, args) => Expression.MakeIndex(instance, property, args),
                (instance, args) => node.Update(instance, args),
                (instance, args) => node.Indexer != null || !args.All(arg => arg.Type == typeof(int))
                                      ? null
                                      : (Expression)Expression.ArrayAccess(instance, args)) ?? node;

        /// <summary>
        /// Fields and properties take no arguments, so only the receiver's type can force a member
        /// change.
        /// </summary>
        protected override Expression VisitMember(MemberExpression node)
            => VisitMemberTemplate<MemberInfo, MemberExpression>(node.Member,
                node.Expression,
                null,
                (member, instance, args) => Expression.MakeMemberAccess(instance, member),
                (instance, args) => node.Update(instance)) ?? node;

        /// <summary>
        /// Collection-initializer entries re-resolve their Add method from the new argument types.
        /// </summary>
        protected override ElementInit VisitElementInit(ElementInit node)
            => VisitMemberTemplate<MethodInfo, ElementInit>(node.AddMethod,
                null,
                node.Arguments,
                (add, instance, args) => Expression.ElementInit(add, args),
                (instance, args) => node.Update(args)) ?? node;

        protected override MemberAssignment VisitMemberAssignment(MemberAssignment node)
        {
            var expression = Visit(node.Expression);
            if (FaultToConvert)
                return node;
            else if (!TypeEquals(expression, node.Expression))
            {
                // A retyped value needs a member of that type; if ChangeMemberType finds none, the
                // binding fails.
                var m = node.Member.ChangeMemberType<MemberInfo>(null, expression.Type);
                if (m != null)
                    return Expression.Bind(m, expression);
                _missing = true;
                return node;
            }
            return node.Update(expression);
        }

        /// <summary>
        /// Arguments are visited before the invoked expression. A retyped delegate drives the
        /// argument conversion; otherwise, retyped arguments drive the search for a delegate type
        /// to which the target is converted.
        /// </summary>
        protected override Expression VisitInvocation(InvocationExpression node)
        {
            var args = node.Arguments.Select(Visit).ToArray();
            var ep = Visit(node.Expression);
            if (FaultToConvert)
                return node;
            if (!TypeEquals(ep, node.Expression))
            {
                // Only delegate-typed targets whose parameter count equals the argument count can
                // be repaired; anything else fails.
                if (ep.Type.Inherits(typeof(Delegate)))
                {
                    var di = DelegateInfo.FromDelegateType(ep.Type);
                    if (di != null && args.Length == di.Parameters.Count)
                    {
                        args = args.Zip(di.Parameters,
                            (arg, param) => GetTypeConverter(param).Visit(arg)).ToArray();
                        if (!FaultToConvert)
                            return Expression.Invoke(ep, args);
                    }
                }
                _missing = true;
                return node;
            }
            else if (!TypeEquals(args, node.Arguments))
            {
                // Keeps the invocation's original result type, node.Type, while the parameter
                // types follow the new arguments.
                var di = DelegateInfo.FromType(node.Type, args.Select(arg => arg.Type));
                if (di != null)
                {
                    ep = GetTypeConverter(di.Delegate).Visit(ep);
                    if (!FaultToConvert)
                        return Expression.Invoke(ep, args);
                }
                _missing = true;
                return node;
            }
            else
                return node.Update(ep, args);
        }

        /// <summary>
        /// The body is visited first, then the parameters through the parameter map. A changed body
        /// or parameter type needs a new delegate type from DelegateInfo.FromType, since the old
        /// delegate type no longer fits.
        /// </summary>
        protected override Expression VisitLambda<T>(Expression<T> node)
        {
            var body = Visit(node.Body);
            var list = node.Parameters.Select(VisitParameterCore).ToArray();
            if (FaultToConvert)
                return node;

            else if (!TypeEquals(body, node.Body) || !TypeEquals(list, node.Parameters))
            {
                var di = DelegateInfo.FromType(body.Type, list.Select(param => param.Type));
                if (di != null)
                    return Expression.Lambda(di.Delegate, body, list);
                _missing = true;
                return node;
            }
            return node.Update(body, list);
        }

        protected override Expression VisitNewArray(NewArrayExpression node)
        {
            var list = node.Expressions.Select(Visit).ToArray();
            if (FaultToConvert)
                return node;

            else if (!TypeEquals(list, node.Expressions))
            {
                // Only NewArrayInit is repaired: every element is converted to the type
                // GetCommonBaseType returns for the elements' types. Retyped bounds of
                // NewArrayBounds fail.
                if (node.NodeType == ExpressionType.NewArrayInit && node.Type.IsArray)
                {
                    var array_type = list.Select(item => item.Type).GetCommonBaseType();
                    list = list.Select(GetTypeConverter(array_type).Visit).ToArray();
                    if (FaultToConvert)
                        return node;
                    return Expression.NewArrayInit(array_type, list);
                }
                _missing = true;
                return node;
            }
            return node.Update(list);
        }

        /// <summary>
        /// Works in three stages: align the switch value with the test values, then align the case
        /// bodies with the default body, then pick a factory.
        /// </summary>
        protected override Expression VisitSwitch(SwitchExpression node)
        {
            var value = Visit(node.SwitchValue);
            var cases = node.Cases.Select(VisitSwitchCase).ToArray();
            var @default = Visit(node.DefaultBody);
            if (FaultToConvert)
                return node;

            else if (!TypeEquals(value, node.SwitchValue))
            {
                // A retyped switch value pulls every test value to its type; the case bodies are
                // left for the later stage.
                cases = cases.Select(@case =>
                                 Expression.SwitchCase(@case.Body,
                                     @case.TestValues.Select(
                                                          test => GetTypeConverter(value.Type).Visit(test)))).ToArray();

            }
            else if (!Enumerable2.All(cases.Zip(node.Cases, (to, from) => TypeEquals(to.TestValues, from.TestValues))))
            {
                // When the value is unchanged but some test values were retyped, the value and all
                // tests move to the common type of the tests.
                var test_type = cases.SelectMany(@case => @case.TestValues.Select(test => test.Type)).GetCommonBaseType();
                value = GetTypeConverter(test_type).Visit(value);
                cases = cases.Select(@case =>
                                 Expression.SwitchCase(@case.Body,
                                     @case.TestValues.Select(
                                                          test => GetTypeConverter(test_type).Visit(test)))).ToArray();
            }
            if (FaultToConvert)
                return node;

            // Any retyped body or default moves all bodies and the default to their common type.
            if (!TypeEquals(@default, node.DefaultBody) || !TypeEquals(cases.Select(@case => @case.Body), node.Cases.Select(@case => @case.Body)))
            {
                var new_type = Enumerable2.ConcatItem<Expression>(cases.Select(@case => @case.Body), @default).Select(ex => ex.Type).GetCommonBaseType();
                @default = GetTypeConverter(new_type).Visit(@default);
                cases = cases.Select(@case => Expression.SwitchCase(GetTypeConverter(new_type).Visit(@case.Body), @case.TestValues)).ToArray();
            }
            if (FaultToConvert) // 如果最后...还没转成功，只能退出了，不然要写到天下大乱……
                return node;

            // A retyped value is rebuilt without node.Comparison, so the factory's default
            // comparison for the new type applies.
            if (!TypeEquals(value, node.SwitchValue))
                return Expression.Switch(value, @default, cases);
            // A typed switch whose default changed is rebuilt so that the factory derives its type
            // again.
            if (node.Type != typeof(void) && !TypeEquals(@default, node.DefaultBody))
                return Expression.Switch(value, @default, node.Comparison, cases);
            return node.Update(value, cases, @default);
        }

        /// <summary>
        /// All four parts are visited first. If any changed type, they are all converted to their
        /// common type, and a non-void try is rebuilt with MakeTry using that type; a void try
        /// keeps its type through Update.
        /// </summary>
        protected override Expression VisitTry(TryExpression node)
        {
            var body = Visit(node.Body);
            var fault = Visit(node.Fault);
            var final = Visit(node.Finally);
            var handlers = node.Handlers.Select(VisitCatchBlock).ToArray();
            if (FaultToConvert)
                return node;

            else if (!TypeEquals(body, node.Body) || !TypeEquals(fault, node.Fault) || !TypeEquals(final, node.Finally) || !TypeEquals(handlers.Select(c => c.Body), node.Handlers.Select(c => c.Body)))
            {
                // The handler bodies plus body, fault and finally are the inputs to the common
                // type.
                var expressions = Enumerable2.Where(Enumerable2.ConcatItem<Expression>(handlers.Select(c => c.Body), new[] { body, fault, final }));
                var commontype = expressions.Select(ex => ex.Type).GetCommonBaseType();
                var convertor = GetTypeConverter(commontype);
                body = convertor.Visit(body);
                fault = convertor.Visit(fault);
                final = convertor.Visit(final);
                handlers = handlers.Select(c => c.Update(c.Variable, c.Filter, convertor.Visit(c.Body))).ToArray();
                if (FaultToConvert)
                    return node;
                if (node.Type != typeof(void))
                    return Expression.MakeTry(commontype, body, final, fault, handlers);
            }
            return node.Update(body, handlers, final, fault);
        }
        #endregion
    }
}
