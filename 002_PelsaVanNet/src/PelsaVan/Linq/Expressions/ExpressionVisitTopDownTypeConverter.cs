/*
 * Rewrites an expression so that its result type becomes Destination, working from the top down.
 * Each override rebuilds its node with the new type, converts only the sub-expressions that carry
 * the result, and hands nested conversions to ConvertTo. After that work it checks
 * Owner.FaultToConvert and returns the original node if any step failed. Parameters, block
 * variables, catch variables and labels get new typed copies through Add. The owner's visitor then
 * swaps them into the tree, and Remove later yields each copy for the rebuilt declaration.
 * Lambdas, blocks, loops and catch blocks repeat this until ChangeHash stops changing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using PelsaVan.Reflection;

namespace PelsaVan.Linq.Expressions
{
    internal class ExpressionVisitTopDownTypeConverter
        : ExpressionVisitBottomUpReplacer.ExpressionVisitTopDownTypeConverterCore
    {
        /// <summary>
        /// Caches one compiled converter per constant's source type. A null entry is stored when
        /// Expression2.GetConverterTo finds no converter, so that type is not looked up again and
        /// its constants stay unchanged.
        /// </summary>
        readonly IDictionary<Type, Delegate> _value_converters = new Dictionary<Type, Delegate>();

        internal ExpressionVisitTopDownTypeConverter(
            Type to, ExpressionVisitBottomUpReplacer owner)
            : base(to, owner)
        {
        }

        /// <summary>
        /// Public wrapper so the owner can ask for a label retype, since VisitLabelTarget itself is
        /// protected.
        /// </summary>
        public LabelTarget VisitLabelTargetConvert(LabelTarget node)
        {
            return VisitLabelTarget(node);
        }

        protected override LabelTarget VisitLabelTarget(LabelTarget node)
        {
            // Keeps the label name but gives it the Destination type, and records the pair through
            // Add so that Remove can later return the new label.
            return Add(node, Expression.Label(Destination, node.Name));
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            // Asks the owner first: if the parameter already has a replacement, that one is
            // reused, so a parameter is never retyped twice.
            var changed = Owner.Visit(node);

            if (!Owner.Equals(changed, node))
                return changed;

            // Otherwise a same-named parameter of Destination type is made and registered as the
            // replacement for this node.
            return Add(node, Expression.Parameter(Destination, node.Name));
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            // Reference destinations can often keep the value: a null becomes a typed null, and a
            // value whose runtime type inherits Destination is only retyped. For example, an
            // object-typed constant holding a string, converted to string, becomes Constant(value,
            // string) with no converter call.
            if (!Destination.IsValueType)
            {
                if (node.Value == null)
                    return Expression.Constant(null, Destination);
                if (node.Value.GetType().Inherits(Destination))
                    return Expression.Constant(node.Value, Destination);
            }

            if (!_value_converters.ContainsKey(node.Type))
                _value_converters[node.Type] = Expression2.GetConverterTo(node.Type, Destination)?.Compile();

            try
            {
                // With no cached converter the node comes back unchanged; otherwise the value is
                // converted at once and embedded as a new constant.
                return _value_converters[node.Type].Cash()
                    .IfNotNull(dele => Expression.Constant(dele.DynamicInvoke(node.Value), Destination), node);
            }
            catch (Exception)
            {
                // Any failure of the converter call leaves the constant unchanged instead of
                // passing the exception on.
                return node;
            }
        }

        protected override Expression VisitDefault(DefaultExpression node)
        {
            // A default value carries no data, so only its type has to change.
            return Expression.Default(Destination);
        }

        protected override Expression VisitConditional(ConditionalExpression node)
        {
            // Only the two branches decide the result type, so the test stays as it is.
            var ifTrue = Visit(node.IfTrue);
            var ifFalse = Visit(node.IfFalse);

            if (Owner.FaultToConvert)
                return node;

            return Expression.Condition(node.Test, ifTrue, ifFalse, Destination);
        }

        protected override Expression VisitBinary(BinaryExpression node)
        {
            // The node is classified through Expression2.ToFundamentalFunction, and that class
            // decides which operands must follow Destination.
            var fm = Expression2.ToFundamentalFunction(node);
            var left = node.Left;
            var right = node.Right;

            if (OperationInfoConverter.IsBinary(fm))
            {
                left = Visit(left);
                right = Visit(right);
            }
            else if (OperationInfoConverter.IsBinaryInt(fm))
            {
                // For this class only the left operand takes the result type; the right operand
                // keeps its own type.
                left = Visit(left);
                //no mean to visit right
            }
            else
                return VisitGenericMethodCall(null, node.Method, left, right) ?? node;

            if (Owner.FaultToConvert)
                return node;

            // GetDelegate supplies the implementation for this operation at the new type. Its
            // public method becomes the operator method of the rebuilt node, which keeps the
            // original node type and lifting.
            var method = GetDelegate(fm);

            if (method == null)
                return node;

            return Expression.MakeBinary(node.NodeType, left, right, node.IsLiftedToNull, method.GetPublicMethod());
        }

        protected override Expression VisitUnary(UnaryExpression node)
        {
            var fm = Expression2.ToFundamentalFunction(node);
            var op = node.Operand;

            if (OperationInfoConverter.IsUnary(fm))
                op = Visit(op);
            else
                return VisitGenericMethodCall(null, node.Method, op) ?? node;

            if (Owner.FaultToConvert)
                return node;

            var method = GetDelegate(fm);

            if (method == null)
                return node;

            // Same scheme as VisitBinary with a single operand; the rebuilt unary node is given
            // Destination explicitly.
            return Expression.MakeUnary(node.NodeType, op, Destination, method.GetPublicMethod());
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            // Calls that map to a fundamental operation are rebuilt like operators; the instance
            // expression is kept as it is.
            var fm = Expression2.ToFundamentalFunction(node.Method);
            var ins = node.Object;
            IEnumerable<Expression> args = node.Arguments;

            if (OperationInfoConverter.IsUnary(fm) || OperationInfoConverter.IsBinary(fm))
                args = args.Select(Visit).ToArray();
            else if (OperationInfoConverter.IsBinaryInt(fm))
                args = args.Select((arg, index) => index == 1 ? arg : Visit(arg)).ToArray();
            else
                return VisitGenericMethodCall(ins, node.Method, args.ToArrayCast<Expression>()) ?? node;

            if (Owner.FaultToConvert)
                return node;

            var method = GetDelegate(fm);

            if (method == null)
                return node;

            return Expression.Call(ins, method.GetPublicMethod(), args);
        }

        protected override Expression VisitNew(NewExpression node)
        {
            //omit assignment or binding
            if (node.Members != null && node.Members.Count > 0)
                return node;

            // Looks for a constructor of the Destination type; if none matches, the node stays as
            // it is.
            var constructor = node.Constructor.ChangeType(Destination, null);

            if (constructor == null)
                return node;

            var args = node.Arguments.ToArray();

            foreach (var param in constructor.GetParameters())
            {
                // Arguments are converted only where their type differs from the chosen
                // constructor's parameter type, by position.
                if (param.ParameterType != args[param.Position].Type)
                    args[param.Position] = ConvertTo(args[param.Position], param.ParameterType);
            }

            if (Owner.FaultToConvert)
                return node;

            return Expression.New(constructor, args);
        }

        protected override Expression VisitNewArray(NewArrayExpression node)
        {
            // Only array destinations can be produced; any other destination leaves the array
            // creation unchanged.
            if (!Destination.IsArray)
                return node;

            if (node.NodeType == ExpressionType.NewArrayBounds)
                return Expression.NewArrayBounds(Destination.GetElementType(), node.Expressions);

            var item_type = Destination.GetElementType();

            // Each initializer is converted to the new element type, so every item must convert
            // for the array to be rebuilt.
            var items = node.Expressions.Select(item => ConvertTo(item, item_type)).ToArray();

            if (Owner.FaultToConvert)
                return node;

            return Expression.NewArrayInit(item_type, items);
        }

        protected override Expression VisitIndex(IndexExpression node)
        {
            var obj = node.Object;
            var args = node.Arguments.ToArray();

            if (node.Indexer == null)
            {
                if (!obj.Type.IsArray)
                    return node;

                // The array type is built from Destination with the rank of the indexed array; an
                // int[,] read as double gives double[,].
                var destinationType = Destination.ToArray(obj.Type.GetArrayRank());

                // The rebuilt access needs exactly one Int32 index per dimension; any other shape
                // is left unchanged.
                if (destinationType.GetArrayRank() != args.Length ||
                    !args.All(arg => arg.Type == typeof(Int32)))
                    return node;

                obj = ConvertTo(obj, destinationType);

                if (Owner.FaultToConvert)
                    return node;

                return Expression.ArrayIndex(obj, args);
            }

            // Looks for an indexer property whose type is Destination.
            var indexer = node.Indexer.ChangeType(null, Destination, null);

            if (indexer == null)
                return node;

            foreach (var param in indexer.GetIndexParameters())
            {
                if (param.ParameterType != args[param.Position].Type)
                    args[param.Position] = ConvertTo(args[param.Position], param.ParameterType);
            };

            // The object is converted to the indexer's declaring type when they differ, so the
            // property can be read from it.
            if (obj != null && obj.Type != indexer.DeclaringType)
                obj = ConvertTo(obj, indexer.DeclaringType);

            if (Owner.FaultToConvert)
                return node;

            return Expression.MakeIndex(obj, indexer, args);
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            var ins = node.Expression;

            // Only fields and properties can be retyped. Any other member kind yields null and the
            // node stays as it is.
            var member =
                node.Member.Cash<MemberInfo>().TypeSwitch<MemberInfo, MemberInfo>(null)
                    .Case<FieldInfo>(f => f.ChangeType(null, Destination))
                    .Case<PropertyInfo>(p => p.ChangeType(null, Destination, new Type[0]))
                .Result;

            if (member == null)
                return node;

            // As with indexers, the instance is converted to the declaring type of the new member.
            if (ins != null && ins.Type != member.DeclaringType)
                ins = ConvertTo(ins, member.DeclaringType);

            if (Owner.FaultToConvert)
                return node;

            return Expression.MakeMemberAccess(ins, member);
        }

        /// <summary>
        /// Shared fallback for operators and calls that are not fundamental operations. Null means
        /// no conversion was possible, and callers then turn that into the original node with ??.
        /// </summary>
        private Expression VisitGenericMethodCall(Expression instance, MethodInfo method, params Expression[] args)
        {
            if (method == null)
                return null;

            method = method.ChangeType(null, Destination, null);

            if (method == null)
                return null;

            foreach (var param in method.GetParameters())
            {
                // Changes args in place, matching arguments to the retyped method's parameters by
                // position.
                if (param.ParameterType != args[param.Position].Type)
                    args[param.Position] = ConvertTo(args[param.Position], param.ParameterType);
            }

            if (instance != null && instance.Type != method.DeclaringType)
                instance = ConvertTo(instance, method.DeclaringType);

            if (Owner.FaultToConvert)
                return null;

            return Expression.Call(instance, method, args);
        }

        protected override Expression VisitInvocation(InvocationExpression node)
        {
            var lambda = node.Expression as LambdaExpression;
            var args = node.Arguments.ToArray();

            // Only invocations of an inline lambda are handled; any other invoked expression stays
            // as it is.
            if (lambda == null)
                return node;

            var parameters = lambda.Parameters.ToArray();

            lambda = VisitLambdaCore(lambda);

            if (Owner.FaultToConvert)
                return node;

            for (var i = 0; i < parameters.Length; ++i)
            {
                // Remove yields the replacement made for each lambda parameter, and each argument
                // is then converted to that parameter's new type.
                parameters[i] = Remove(parameters[i]);

                if (parameters[i].Type != args[i].Type)
                    args[i] = ConvertTo(args[i], parameters[i].Type);
            }

            if (Owner.FaultToConvert)
                return node;

            return Expression.Invoke(lambda, args);
        }

        protected override Expression VisitLambda<T>(Expression<T> node)
        {
            // The delegate signature of Destination is used to check the converted parameters.
            var info = DelegateInfo.FromDelegateType(Destination);
            var parameters = node.Parameters.ToArray();

            var lambda = VisitLambdaCore(node);

            for (int i = 0; i < parameters.Length; ++i)
            {
                parameters[i] = Remove(parameters[i]);

                // Every converted parameter must match the Destination delegate's parameter type
                // exactly; one mismatch keeps the original lambda.
                if (parameters[i].Type != info.Parameters[i])
                    return node;
            }

            return lambda;
        }

        private LambdaExpression VisitLambdaCore(LambdaExpression node)
        {
            // A lambda can only be retyped to a delegate type, so any other destination returns it
            // unchanged.
            if (!Destination.Inherits(typeof(Delegate)))
                return node;

            var info = DelegateInfo.FromDelegateType(Destination);

            var body = node.Body;
            var parameters = node.Parameters.ToArray();

            // ChangeHash tracks new replacements. An unchanged value after a pass means nothing
            // new was recorded and the loop can stop.
            var hash = ChangeHash;

            while (true)
            {
                // Each pass converts the body to the return type and each parameter to its
                // parameter type, which records replacements.
                body = ConvertTo(body, info.Return);

                for (var i = 0; i < parameters.Length; ++i)
                {
                    parameters[i] = (ParameterExpression)ConvertTo(parameters[i], info.Parameters[i]);
                }

                if (Owner.FaultToConvert)
                    return node;

                if (ChangeHash == hash)
                    break;

                hash = ChangeHash;

                // Owner.Visit swaps the recorded replacements into the body. New type mismatches
                // may appear, so the loop runs again until a pass records nothing new.
                body = Owner.Visit(body);
            }

            return Expression.Lambda(Destination, body, node.Name, node.TailCall, parameters);
        }

        protected override Expression VisitBlock(BlockExpression node)
        {
            var variables = node.Variables.ToArray();
            var expressions = node.Expressions.ToArray();

            // An empty block has no value to retype and is returned unchanged.
            if (expressions.Length == 0)
                return node;

            var hash = ChangeHash;

            //expression requires replacement of each variable

            while (true)
            {
                // Only the last expression gives the block its value, so only that one is
                // converted to Destination.
                expressions[expressions.Length - 1] = Visit(expressions[expressions.Length - 1]);

                if (Owner.FaultToConvert)
                    return node;

                if (ChangeHash == hash)
                    break;

                hash = ChangeHash;

                // After new replacements, the owner swaps them, variables included, into every
                // block expression, not just the last.
                for (var i = 0; i < expressions.Length; ++i)
                    expressions[i] = Owner.Visit(expressions[i]);
            }

            for (var i = 0; i < variables.Length; ++i)
                variables[i] = Remove(variables[i]);

            return Expression.Block(Destination, variables, expressions);
        }

        protected override Expression VisitLoop(LoopExpression node)
        {
            var body = node.Body;
            var brkL = node.BreakLabel;
            var cntL = node.ContinueLabel;

            var hash = ChangeHash;

            while (true)
            {
                //Add `brkL` alone
                VisitLabelTarget(brkL);

                if (Owner.FaultToConvert)
                    return node;

                if (ChangeHash == hash)
                    break;

                hash = ChangeHash;

                body = Owner.Visit(body);
            }

            brkL = Remove(brkL);
            // The continue label is also taken through Remove, so it gets any replacement that was
            // recorded for it.
            cntL = Remove(cntL);

            return Expression.Loop(body, brkL, cntL);
        }

        protected override Expression VisitLabel(LabelExpression node)
        {
            // The target is retyped through VisitLabelTarget, and the default value is converted
            // so that it fits the new label type.
            var label = VisitLabelTarget(node.Target);

            var defaultValue = node.DefaultValue;

            if (defaultValue != null)
                defaultValue = Visit(defaultValue);

            if (Owner.FaultToConvert)
                return node;

            return Expression.Label(label, defaultValue);
        }

        protected override Expression VisitGoto(GotoExpression node)
        {
            // Only the jump's own type changes; the target and the carried value are passed on as
            // they are.
            return Expression.MakeGoto(
                node.Kind, node.Target, node.Value, Destination);
        }

        protected override Expression VisitTry(TryExpression node)
        {
            var body = Visit(node.Body);
            // The body and every handler body are converted, since each of them can supply the
            // try's value.
            var handlers = node.Handlers.Select(VisitCatchBlock).ToArray();

            if (node.Fault != null)
            {
                var fault = Visit(node.Fault);

                if (Owner.FaultToConvert)
                    return node;

                // A fault block is rebuilt without the converted handlers, since the API's
                // TryFault takes none.
                return Expression.TryFault(body, fault);
            }

            if (node.Finally != null)
            {
                var finally_ = Visit(node.Finally);

                if (Owner.FaultToConvert)
                    return node;

                // With no handlers a plain try-finally is built; otherwise handlers and finally
                // are combined.
                if (handlers.Length == 0)
                    return Expression.TryFinally(body, finally_);

                return Expression.TryCatchFinally(
                    body, finally_, handlers);
            }

            if (Owner.FaultToConvert)
                return node;

            return Expression.TryCatch(body, handlers);
        }

        protected override CatchBlock VisitCatchBlock(CatchBlock node)
        {
            var body = node.Body;
            var variable = node.Variable;

            var hash = ChangeHash;

            while (true)
            {
                // Same repeat-until-stable pattern as VisitLambdaCore: converting the body may
                // retype the catch variable, and the owner then swaps that into the body.
                body = Visit(body);

                if (Owner.FaultToConvert)
                    return node;

                if (ChangeHash == hash)
                    break;

                hash = ChangeHash;

                body = Owner.Visit(body);
            }

            variable = Remove(variable);

            // The caught type and filter stay as they are; only the body and the variable change.
            return Expression.MakeCatchBlock(node.Test, variable, body, node.Filter);
        }

        protected override Expression VisitSwitch(SwitchExpression node)
        {
            var cases = node.Cases.Select(VisitSwitchCase).ToArray();
            var defaultBody = Visit(node.DefaultBody);

            if (Owner.FaultToConvert)
                return node;

            // The switch value and comparison are kept; only the case bodies and default body are
            // converted, and the switch is given Destination explicitly.
            return Expression.Switch(
                Destination, node.SwitchValue,
                defaultBody, node.Comparison, cases);
        }

        protected override SwitchCase VisitSwitchCase(SwitchCase node)
        {
            var body = Visit(node.Body);

            if (Owner.FaultToConvert)
                return node;

            // Test values stay as they are, since they are matched against the unchanged switch
            // value.
            return Expression.SwitchCase(body, node.TestValues);
        }

        protected override Expression VisitExtension(Expression node)
        {
            // This and every later override return their node untouched, so these node kinds are
            // not retyped.
            return node;
        }

        protected override Expression VisitDynamic(DynamicExpression node)
        {
            return node;
        }

        protected override Expression VisitDebugInfo(DebugInfoExpression node)
        {
            return node;
        }

        protected override ElementInit VisitElementInit(ElementInit node)
        {
            return node;
        }

        protected override Expression VisitListInit(ListInitExpression node)
        {
            return node;
        }

        protected override MemberAssignment VisitMemberAssignment(MemberAssignment node)
        {
            return node;
        }

        protected override MemberBinding VisitMemberBinding(MemberBinding node)
        {
            return node;
        }

        protected override Expression VisitMemberInit(MemberInitExpression node)
        {
            return node;
        }

        protected override MemberListBinding VisitMemberListBinding(MemberListBinding node)
        {
            return node;
        }

        protected override MemberMemberBinding VisitMemberMemberBinding(MemberMemberBinding node)
        {
            return node;
        }

        protected override Expression VisitRuntimeVariables(RuntimeVariablesExpression node)
        {
            return node;
        }

        protected override Expression VisitTypeBinary(TypeBinaryExpression node)
        {
            return node;
        }
    }
}
