/*
 * Abstract base that turns an expression tree node into a T by dispatching on the node's runtime
 * class to one overridable Select method per node kind. Each such method returns Default until a
 * subclass overrides it, so a subclass handles only the kinds it cares about and gets Default for
 * the rest. SelectCore is the dispatcher that a Select implementation can call. Lambda nodes are
 * dispatched through reflection so that the generic SelectLambda<TFunc> receives the node's own
 * delegate type, and nodes matching no listed class go to SelectExtension. ToString is sealed to
 * return ToTypeString.
 */
using System;
using System.Linq.Expressions;

using static PelsaVan.ComponentModel.PelsaVanCore;
using System.Reflection;
using PelsaVan.Reflection;

namespace PelsaVan.Linq.Expressions
{
    /// <summary><see cref="Expression"/>を<typeparamref name="T"/>に変換する処理を記録します。</summary>
    public abstract class ExpressionSelector<T> : NonElement
    {
        /// <summary>対象の<see cref="Expression"/>を<typeparamref name="T"/>に変換します。</summary>
        /// <param name="node">変換元の<see cref="Expression"/>です。</param>
        /// <returns><paramref name="node"/>を<typeparamref name="T"/>に変換した結果です。</returns>
        public abstract T Select(Expression node);

        /// <summary><see cref="SelectCore"/>で該当していないときに<see cref="Default"/>の値として返すものを表します。</summary>
        protected abstract T Default { get; }

        protected T SelectCore(Expression node)
        {
            // None of the listed expression classes derives from another, so a node can match at
            // most one of these cases.
            return TypeInference.TypeSwitch(TypeInference.Cash(node))
                .Case<UnaryExpression, T>(cast => SelectUnary(cast))
                .Case<BinaryExpression>(cast => SelectBinary(cast))
                .Case<ConditionalExpression>(cast => SelectConditional(cast))
                .Case<ConstantExpression>(cast => SelectConstant(cast))
                .Case<DefaultExpression>(cast => SelectDefault(cast))
                .Case<ParameterExpression>(cast => SelectParameter(cast))
                .Case<IndexExpression>(cast => SelectIndex(cast))
                .Case<MemberExpression>(cast => SelectMember(cast))
                .Case<InvocationExpression>(cast => SelectInvocation(cast))
                .Case<MethodCallExpression>(cast => SelectMethodCall(cast))
                .Case<BlockExpression>(cast => SelectBlock(cast))
                .Case<LoopExpression>(cast => SelectLoop(cast))
                .Case<SwitchExpression>(cast => SelectSwitch(cast))
                .Case<TryExpression>(cast => SelectTry(cast))
                .Case<LambdaExpression>(cast =>
                {
                    //LambdaExpression<TDelegate>の場合、TDelegateの型引数が宣言されておらず、そのままSelectLambdaにキャストできないときがあった。
                    var type = node.GetType();
                    //Expression<TDelegate>なので、型引数は1つのみ。
                    if (!type.IsGenericType) return Default;
                    // A lambda node whose class is not generic, or has other than one type
                    // argument, cannot be passed to SelectLambda<TFunc> and yields Default.
                    var genericArguments = type.GetGenericArguments();
                    if (genericArguments.Length != 1) return Default;
                    // This lambda is never run; it only identifies SelectLambda. The delegate type
                    // found above, e.g. Func<int> for an Expression<Func<int>> node, is passed as
                    // the generic argument, with node as the call argument.
                    Expression<Func<T>> expression = () => SelectLambda<Action>(null);
                    return ModuleInfo.InvokeInstanceMethod<T>(expression, genericArguments, new object[] { node });
                })
                .Case<GotoExpression>(cast => SelectGoto(cast))
                .Case<LabelExpression>(cast => SelectLabel(cast))
                .Case<ListInitExpression>(cast => SelectListInit(cast))
                .Case<MemberInitExpression>(cast => SelectMemberInit(cast))
                .Case<NewExpression>(cast => SelectNew(cast))
                .Case<NewArrayExpression>(cast => SelectNewArray(cast))
                .Case<TypeBinaryExpression>(cast => SelectTypeBinary(cast))
                .Case<DebugInfoExpression>(cast => SelectDebugInfo(cast))
                .Case<DynamicExpression>(cast => SelectDynamic(cast))
                .Case<RuntimeVariablesExpression>(cast => SelectRuntimeVariables(cast))
                .Default(() => SelectExtension(node));
        }

        /// <summary>
        /// Every hook below returns Default, so an unhandled node kind gives Default and never an
        /// exception.
        /// </summary>
        protected virtual T SelectBinary(BinaryExpression node) { return Default; }
        protected virtual T SelectBlock(BlockExpression node) { return Default; }

        protected virtual T SelectConditional(ConditionalExpression node) { return Default; }

        protected virtual T SelectConstant(ConstantExpression node) { return Default; }
        protected virtual T SelectDebugInfo(DebugInfoExpression node) { return Default; }
        protected virtual T SelectDefault(DefaultExpression node) { return Default; }
        protected virtual T SelectDynamic(DynamicExpression node) { return Default; }
        /// <summary>
        /// Receives every node that SelectCore matches to none of its listed classes, including
        /// custom extension nodes.
        /// </summary>
        protected virtual T SelectExtension(Expression node) { return Default; }

        protected virtual T SelectGoto(GotoExpression node) { return Default; }

        protected virtual T SelectIndex(IndexExpression node) { return Default; }
        protected virtual T SelectInvocation(InvocationExpression node) { return Default; }

        protected virtual T SelectLabel(LabelExpression node) { return Default; }
        protected virtual T SelectListInit(ListInitExpression node) { return Default; }
        protected virtual T SelectLoop(LoopExpression node) { return Default; }

        protected virtual T SelectMember(MemberExpression node) { return Default; }
        protected virtual T SelectMemberInit(MemberInitExpression node) { return Default; }
        protected virtual T SelectMethodCall(MethodCallExpression node) { return Default; }

        protected virtual T SelectNew(NewExpression node) { return Default; }
        protected virtual T SelectNewArray(NewArrayExpression node) { return Default; }
        protected virtual T SelectParameter(ParameterExpression node) { return Default; }
        protected virtual T SelectRuntimeVariables(RuntimeVariablesExpression node) { return Default; }

        protected virtual T SelectSwitch(SwitchExpression node) { return Default; }

        protected virtual T SelectTry(TryExpression node) { return Default; }
        protected virtual T SelectTypeBinary(TypeBinaryExpression node) { return Default; }

        protected virtual T SelectUnary(UnaryExpression node) { return Default; }

        /// <summary>
        /// TFunc is the delegate type of the Expression&lt;TDelegate&gt; that SelectCore found by
        /// reflection.
        /// </summary>
        protected virtual T SelectLambda<TFunc>(Expression<TFunc> node) { return Default; }

        /// <summary><see cref="ExpressionSelector{T}"/>が<see cref="NonElement"/>にnewされたままであることではなく、<see cref="ToTypeString"/>による文字列の表現を表現します。</summary>
        public sealed override string ToString()
        {
            // Sealed, so every selector's text form comes from ToTypeString.
            return ToTypeString();
        }
    }
}
