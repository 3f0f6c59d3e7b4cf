/*
 * Builds the default operation delegates for a numeric type T. The overloads without an info
 * return functions that look up OperationInfo<T>.Info on every call. The overloads taking an info
 * prefer a numeric interface that T implements over itself (INumeric<T>, IBitValue<T>, IInteger<T>
 * or IFunctionalCalculable<T>), bound to a private wrapper through ToInterfaceFunc; otherwise they
 * fall back to T's operator through an expression tree in ToOperatorFunc. An operator found that
 * way is returned either as T's own operator method or as the public generic method named after
 * the operation. That method compiles the expression once per type and operation and caches it in
 * UnaryOperator or BinaryOperator.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace PelsaVan.Numerics
{
    /// <summary>
    /// 型の演算子や数値インターフェイスから、<see cref="OperationInfo{T}"/>や<see cref="OperationInfo.Func{T}"/>の既定の演算関数を作成します。
    /// </summary>
    /// <remarks>
    /// <para>演算子による関数は、型が定義する演算子のメソッドか、このクラスの演算名の公開メソッド(<see cref="Add{T}(T, T)"/>など)で返します。そのため<see cref="OperationInfo.Method"/>が返すメソッドは式木の演算に使えます。</para>
    /// <para>情報(<see cref="OperationInfo{T}"/>)を受け取るオーバーロードは、その情報の関数群の初期化中に呼び出されます。二項演算の関数群を作成する際は、情報の関数(プロパティ)を読み込みません。</para>
    /// </remarks>
    public static class NumericCalculator
    {
        #region Type-generic functions

        /// <summary>
        /// 型に依存しない単項関数(<see cref="FundamentalFunction.Default"/>、<see cref="FundamentalFunction.Zero"/>、<see cref="FundamentalFunction.One"/>、<see cref="FundamentalFunction.ErrorToZero"/>、<see cref="FundamentalFunction.Square"/>、<see cref="FundamentalFunction.Real"/>、<see cref="FundamentalFunction.Imaginary"/>、<see cref="FundamentalFunction.Magnitude"/>、<see cref="FundamentalFunction.Phase"/>、<see cref="FundamentalFunction.Conjugate"/>)を作成します。
        /// </summary>
        /// <typeparam name="T">演算の型を指定します。</typeparam>
        /// <param name="function">作成する関数を指定します。</param>
        /// <returns>作成した関数を返します。該当しない関数の場合は<see langword="null"/>を返します。</returns>
        /// <remarks>関数は呼び出しの都度<see cref="OperationInfo{T}.Info"/>を参照します。</remarks>
        public static Func<T, T> ToUnaryFunc<T>(FundamentalFunction function)
        {
            // Each case fixes its delegate now, but the info-dependent cases read
            // OperationInfo<T>.Info only when called, so the delegate can be made before Info is
            // assigned; any unlisted function yields null.
            switch (function)
            {
                case FundamentalFunction.Default:
                    // Strings get the empty string rather than null as their default; both
                    // branches ignore the argument.
                    if (typeof(T) == typeof(string))
                    {
                        // The cast through object is needed to turn a string into a generic T; the
                        // value is computed once and captured by the lambda.
                        T empty = (T)(object)String.Empty;
                        return x => empty;
                    }
                    return x => default(T);
                case FundamentalFunction.Zero:
                    // Zero and One come from the current info's ConstInt on every call and ignore
                    // x.
                    return x => OperationInfo<T>.Info.ConstInt(0);
                case FundamentalFunction.One:
                    return x => OperationInfo<T>.Info.ConstInt(1);
                case FundamentalFunction.ErrorToZero:
                    // Keeps x when the info calls it valid and replaces it with zero otherwise,
                    // reading Info anew on each call.
                    return x =>
                    {
                        var info = OperationInfo<T>.Info;
                        return info.IsValid(x) ? x : info.ConstInt(0);
                    };
                case FundamentalFunction.Square:
                    // Squaring goes through the info's Multiply at call time, so it follows
                    // whatever multiply the info holds then.
                    return x => OperationInfo<T>.Info.Multiply(x, x);
                case FundamentalFunction.Real:
                case FundamentalFunction.Imaginary:
                case FundamentalFunction.Magnitude:
                case FundamentalFunction.Phase:
                case FundamentalFunction.Conjugate:
                    // The part function is built on the first call and stored in the captured
                    // variable. The reflection in ToComplexPartFunc therefore runs once per
                    // delegate, not once per call, and Info is needed only by then.
                    Func<T, T> part = null;
                    return x => (part ?? (part = ToComplexPartFunc<T>(OperationInfo<T>.Info, function)))(x);
            }
            return null;
        }

        /// <summary>
        /// 型に依存しない二項関数(<see cref="FundamentalFunction.Coalesce"/>)を作成します。
        /// </summary>
        /// <typeparam name="T">演算の型を指定します。</typeparam>
        /// <param name="function">作成する関数を指定します。</param>
        /// <returns>作成した関数を返します。該当しない関数の場合は<see langword="null"/>を返します。</returns>
        public static Func<T, T, T> ToBinaryFunc<T>(FundamentalFunction function)
        {
            switch (function)
            {
                case FundamentalFunction.Coalesce:
                    return (x, y) =>
                    {
                        var info = OperationInfo<T>.Info;
                        // With an info, validity decides which value is returned. Without one, x
                        // is kept unless it is null, so a non-nullable value type always gets x
                        // back, and for reference types Coalesce(null, y) gives y.
                        return (info != null ? info.IsValid(x) : x != null) ? x : y;
                    };
            }
            return null;
        }

        /// <summary>
        /// 型に依存しない比較関数(<see cref="FundamentalFunction.Equal"/>、<see cref="FundamentalFunction.NotEqual"/>、<see cref="FundamentalFunction.GreaterThanOrEqual"/>、<see cref="FundamentalFunction.GreaterThan"/>、<see cref="FundamentalFunction.LessThan"/>、<see cref="FundamentalFunction.LessThanOrEqual"/>)を作成します。
        /// </summary>
        /// <typeparam name="T">演算の型を指定します。</typeparam>
        /// <param name="function">作成する関数を指定します。</param>
        /// <returns>作成した関数を返します。該当しない関数の場合は<see langword="null"/>を返します。</returns>
        /// <remarks>比較には<see cref="OperationInfo{T}.Equals(T, T)"/>と<see cref="OperationInfo{T}.Compare(T, T)"/>を使います。</remarks>
        public static Func<T, T, bool> ToBinaryBooleanFunc<T>(FundamentalFunction function)
        {
            switch (function)
            {
                case FundamentalFunction.Equal:
                    // Every comparison delegate reads Info at call time; the four ordering tests
                    // differ only in how they read the sign returned by Compare.
                    return (x, y) => OperationInfo<T>.Info.Equals(x, y);
                case FundamentalFunction.NotEqual:
                    return (x, y) => !OperationInfo<T>.Info.Equals(x, y);
                case FundamentalFunction.GreaterThanOrEqual:
                    return (x, y) => OperationInfo<T>.Info.Compare(x, y) >= 0;
                case FundamentalFunction.GreaterThan:
                    return (x, y) => OperationInfo<T>.Info.Compare(x, y) > 0;
                case FundamentalFunction.LessThan:
                    return (x, y) => OperationInfo<T>.Info.Compare(x, y) < 0;
                case FundamentalFunction.LessThanOrEqual:
                    return (x, y) => OperationInfo<T>.Info.Compare(x, y) <= 0;
            }
            return null;
        }

        /// <summary>
        /// 実部・虚部・大きさ・位相・共役の関数を作成します。
        /// 情報が<see cref="IComplexConverter{TComplex, TBase}"/>を実装する場合はそれを使い、それ以外の型は実数として扱います。
        /// </summary>
        private static Func<T, T> ToComplexPartFunc<T>(OperationInfo<T> info, FundamentalFunction function)
        {
            // Searches the interfaces of the info object's runtime type, not of T, for
            // IComplexConverter<T, TBase>. The first match with T as its first argument wins, and
            // TBase is taken from that match.
            var converter = info.GetType().GetInterfaces()
                .FirstOrDefault(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IComplexConverter<,>) && type.GetGenericArguments()[0] == typeof(T));
            if (converter != null)
            {
                // TBase is known only at run time, so the private generic helper is closed over it
                // by reflection and invoked. The helper must stay non-public and static for this
                // GetMethod call to find it.
                var method = typeof(NumericCalculator).GetMethod(nameof(ToComplexConverterFunc), BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(typeof(T), converter.GetGenericArguments()[1]);
                return (Func<T, T>)method.Invoke(null, new object[] { info, function });
            }
            // Without a converter the value is treated as real: Real and Conjugate return x
            // unchanged, and Imaginary returns zero.
            switch (function)
            {
                case FundamentalFunction.Real:
                case FundamentalFunction.Conjugate:
                    return x => x;
                case FundamentalFunction.Imaginary:
                    return x => info.ConstInt(0);
                case FundamentalFunction.Magnitude:
                    // info.Abs is read once here, when the part function is built, rather than on
                    // each call.
                    return info.Abs;
                case FundamentalFunction.Phase:
                    // The phase of a real value is π for negatives and zero otherwise; -2 gives
                    // ConstPI(), while 3 and 0 give zero.
                    return x => info.Compare(x, info.ConstInt(0)) < 0 ? info.ConstPI() : info.ConstInt(0);
            }
            return null;
        }

        /// <summary>
        /// <see cref="IComplexConverter{TComplex, TBase}"/>を使い、実部・虚部・大きさ・位相・共役の関数を作成します。
        /// </summary>
        private static Func<T, T> ToComplexConverterFunc<T, TBase>(OperationInfo<T> info, FundamentalFunction function)
        {
            // This cast holds because ToComplexPartFunc found this interface, with these type
            // arguments, on the info's type.
            var converter = (IComplexConverter<T, TBase>)info;
            var baseInfo = OperationInfo<TBase>.Info;
            // Each result is rebuilt as a T with a zero imaginary part, so Real, Imaginary,
            // Magnitude and Phase all return real-valued T.
            var zero = baseInfo.ConstInt(0);
            switch (function)
            {
                case FundamentalFunction.Real:
                    return x => converter.FromParts(converter.Real(x), zero);
                case FundamentalFunction.Imaginary:
                    return x => converter.FromParts(converter.Imaginary(x), zero);
                case FundamentalFunction.Magnitude:
                    return x => converter.FromParts(converter.Magnitude(x), zero);
                case FundamentalFunction.Phase:
                    return x => converter.FromParts(converter.Phase(x), zero);
                case FundamentalFunction.Conjugate:
                    var negate = baseInfo.Negate;
                    // Conjugate keeps the real part and negates the imaginary part with the base
                    // type's Negate, which is read once above.
                    return x => converter.FromParts(converter.Real(x), negate(converter.Imaginary(x)));
            }
            return null;
        }

        #endregion

        #region Default functions of OperationInfo<T>

        /// <summary>
        /// 情報の既定の単項関数を作成します。
        /// </summary>
        /// <typeparam name="T">演算の型を指定します。</typeparam>
        /// <param name="info">関数を作成する情報を指定します。</param>
        /// <param name="function">作成する関数を指定します。</param>
        /// <returns>
        /// 型が実装する数値インターフェイス(<see cref="INumeric{T}"/>、<see cref="IBitValue{T}"/>、<see cref="IInteger{T}"/>、<see cref="IFunctionalCalculable{T}"/>)のメソッド、または型の演算子による関数を返します。
        /// 作成できない場合は<see langword="null"/>を返します。
        /// </returns>
        /// <remarks>
        /// <see cref="FundamentalFunction.Reciprocal"/>は 1/x、<see cref="FundamentalFunction.Increment"/>は x+1、<see cref="FundamentalFunction.Decrement"/>は x-1 として情報の二項関数からも作成し、
        /// <see cref="FundamentalFunction.Abs"/>は符号反転と<see cref="OperationInfo{T}.Compare(T, T)"/>から作成します。
        /// </remarks>
        public static Func<T, T> ToUnaryFunc<T>(OperationInfo<T> info, FundamentalFunction function)
        {
            // Each case tries T's own numeric interface first and the operator second. The
            // operator route gives null when T lacks the operator or the operator's result is not
            // T.
            switch (function)
            {
                case FundamentalFunction.UnaryPlus:
                    // Unary plus maps to the Cast property of INumeric<T>.
                    return ToInterfaceFunc<Func<T, T>>(typeof(INumeric<>), typeof(T), nameof(NumericCast)) ?? ToOperatorFunc<T>(ExpressionType.UnaryPlus);
                case FundamentalFunction.Negate:
                    return ToInterfaceFunc<Func<T, T>>(typeof(INumeric<>), typeof(T), nameof(NumericToMinus)) ?? ToOperatorFunc<T>(ExpressionType.Negate);
                case FundamentalFunction.Not:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IBitValue<>), typeof(T), nameof(BitValueNot)) ?? ToOperatorFunc<T>(ExpressionType.Not);
                case FundamentalFunction.OnesComplement:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IBitValue<>), typeof(T), nameof(BitValueOnesComplement)) ?? ToOperatorFunc<T>(ExpressionType.OnesComplement);
                // Reciprocal falls back to 1 / x through info.Divide, which is read now; if the
                // info holds no divide at this moment, no reciprocal is made.
                case FundamentalFunction.Reciprocal:
                    {
                        var reciprocal = ToInterfaceFunc<Func<T, T>>(typeof(INumeric<>), typeof(T), nameof(NumericToInverse));
                        if (reciprocal != null) return reciprocal;
                        var divide = info.Divide;
                        if (divide == null) return null;
                        var one = info.ConstInt(1);
                        return x => divide(one, x);
                    }
                case FundamentalFunction.Abs:
                    {
                        // Abs builds its own negation through this method rather than reading
                        // info.Negate, then compares with zero. For example, -5 compares below
                        // zero and becomes 5, while 5 and 0 pass through.
                        var negate = ToUnaryFunc<T>(info, FundamentalFunction.Negate);
                        if (negate == null) return null;
                        var zero = info.ConstInt(0);
                        return x => info.Compare(x, zero) < 0 ? negate(x) : x;
                    }
                case FundamentalFunction.Sqrt:
                    // The root, exponential, logarithm and trigonometric functions exist only
                    // through IFunctionalCalculable<T>. There is no operator to fall back on, so
                    // other types get null.
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalSqrt));
                case FundamentalFunction.Exp:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalExp));
                case FundamentalFunction.Ln:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalLn));
                case FundamentalFunction.Increment:
                    {
                        // Increment uses IInteger<T> when present, otherwise x + 1 through the
                        // info's Add, which is read at creation time; Decrement below mirrors this
                        // with Subtract.
                        var increment = ToInterfaceFunc<Func<T, T>>(typeof(IInteger<>), typeof(T), nameof(IntegerIncrement));
                        if (increment != null) return increment;
                        var add = info.Add;
                        if (add == null) return null;
                        var one = info.ConstInt(1);
                        return x => add(x, one);
                    }
                case FundamentalFunction.Decrement:
                    {
                        var decrement = ToInterfaceFunc<Func<T, T>>(typeof(IInteger<>), typeof(T), nameof(IntegerDecrement));
                        if (decrement != null) return decrement;
                        var subtract = info.Subtract;
                        if (subtract == null) return null;
                        var one = info.ConstInt(1);
                        return x => subtract(x, one);
                    }
                case FundamentalFunction.Sin:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalSin));
                case FundamentalFunction.Cos:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalCos));
                case FundamentalFunction.Tan:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalTan));
                case FundamentalFunction.Asin:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalAsin));
                case FundamentalFunction.Acos:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalAcos));
                case FundamentalFunction.Atan:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalAtan));
                case FundamentalFunction.Sinh:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalSinh));
                case FundamentalFunction.Cosh:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalCosh));
                case FundamentalFunction.Tanh:
                    return ToInterfaceFunc<Func<T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalTanh));
            }
            return null;
        }

        /// <summary>
        /// 情報の既定の二項関数を作成します。
        /// </summary>
        /// <typeparam name="T">演算の型を指定します。</typeparam>
        /// <param name="info">関数を作成する情報を指定します。</param>
        /// <param name="function">作成する関数を指定します。</param>
        /// <returns>
        /// 型が実装する数値インターフェイスのメソッド、または型の演算子による関数を返します。
        /// 作成できない場合は<see langword="null"/>を返します。
        /// </returns>
        public static Func<T, T, T> ToBinaryFunc<T>(OperationInfo<T> info, FundamentalFunction function)
        {
            // None of these cases reads the info, so this overload can run while the info's binary
            // functions are still unset.
            switch (function)
            {
                case FundamentalFunction.Add:
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(INumeric<>), typeof(T), nameof(NumericAdd)) ?? ToOperatorFunc<T, T, T>(ExpressionType.Add);
                case FundamentalFunction.Subtract:
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(INumeric<>), typeof(T), nameof(NumericSubtract)) ?? ToOperatorFunc<T, T, T>(ExpressionType.Subtract);
                case FundamentalFunction.Multiply:
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(INumeric<>), typeof(T), nameof(NumericMultiply)) ?? ToOperatorFunc<T, T, T>(ExpressionType.Multiply);
                case FundamentalFunction.Divide:
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(INumeric<>), typeof(T), nameof(NumericDivide)) ?? ToOperatorFunc<T, T, T>(ExpressionType.Divide);
                case FundamentalFunction.Modulo:
                    // Modulo comes from IInteger<T>.Mod, so a type with INumeric<T> but without
                    // IInteger<T> falls through to its % operator.
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(IInteger<>), typeof(T), nameof(IntegerMod)) ?? ToOperatorFunc<T, T, T>(ExpressionType.Modulo);
                case FundamentalFunction.Power:
                    // Power falls back to the expression tree's Power node, which handles double
                    // through Math.Pow; other types without a Power operator get null.
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalPower)) ?? ToOperatorFunc<T, T, T>(ExpressionType.Power);
                case FundamentalFunction.Log:
                    // Log has no operator form and is null unless T implements
                    // IFunctionalCalculable<T>.
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(IFunctionalCalculable<>), typeof(T), nameof(FunctionalLog));
                case FundamentalFunction.And:
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(IBitValue<>), typeof(T), nameof(BitValueAnd)) ?? ToOperatorFunc<T, T, T>(ExpressionType.And);
                case FundamentalFunction.Or:
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(IBitValue<>), typeof(T), nameof(BitValueOr)) ?? ToOperatorFunc<T, T, T>(ExpressionType.Or);
                case FundamentalFunction.ExclusiveOr:
                    return ToInterfaceFunc<Func<T, T, T>>(typeof(IBitValue<>), typeof(T), nameof(BitValueXor)) ?? ToOperatorFunc<T, T, T>(ExpressionType.ExclusiveOr);
            }
            return null;
        }

        /// <summary>
        /// 情報の既定の論理演算関数(<see cref="FundamentalFunction.AndAlso"/>、<see cref="FundamentalFunction.OrElse"/>)を作成します。
        /// </summary>
        /// <typeparam name="T">演算の型を指定します。</typeparam>
        /// <param name="info">関数を作成する情報を指定します。</param>
        /// <param name="function">作成する関数を指定します。</param>
        /// <returns>型の演算子の結果が<see cref="Boolean"/>となる場合はその関数を、それ以外の場合は<see langword="null"/>を返します。</returns>
        public static Func<T, T, bool> ToBinaryBooleanFunc<T>(OperationInfo<T> info, FundamentalFunction function)
        {
            // AndAlso and OrElse come only from operators whose result type is bool; any other
            // function leaves func null.
            Func<T, T, bool> func = null;
            switch (function)
            {
                case FundamentalFunction.AndAlso:
                    func = ToOperatorFunc<T, T, bool>(ExpressionType.AndAlso);
                    break;
                case FundamentalFunction.OrElse:
                    func = ToOperatorFunc<T, T, bool>(ExpressionType.OrElse);
                    break;
            }
            // 条件論理演算の式木はメソッドに True/False 演算子を求めるため、非公開のメソッドで包みメソッドを渡しません。
            if (func == null) return null;
            return (x, y) => func(x, y);
        }

        /// <summary>
        /// 情報の既定の整数引数の関数(<see cref="FundamentalFunction.LeftShift"/>、<see cref="FundamentalFunction.RightShift"/>、<see cref="FundamentalFunction.Pow"/>)を作成します。
        /// </summary>
        /// <typeparam name="T">演算の型を指定します。</typeparam>
        /// <param name="info">関数を作成する情報を指定します。</param>
        /// <param name="function">作成する関数を指定します。</param>
        /// <returns>
        /// シフトは<see cref="IInteger{T}.Shift(int)"/>または型のシフト演算子による関数を、
        /// <see cref="FundamentalFunction.Pow"/>は乗算の繰り返し(負の指数は<see cref="OperationInfo{T}.Reciprocal"/>)による累乗を返します。
        /// 作成できない場合は<see langword="null"/>を返します。
        /// </returns>
        public static Func<T, int, T> ToBinaryIntegerFunc<T>(OperationInfo<T> info, FundamentalFunction function)
        {
            switch (function)
            {
                case FundamentalFunction.LeftShift:
                    // Shifts prefer IInteger<T>, and the operator fallback fixes the shift count's
                    // type as int.
                    return ToInterfaceFunc<Func<T, int, T>>(typeof(IInteger<>), typeof(T), nameof(IntegerLeftShift)) ?? ToOperatorFunc<T, int, T>(ExpressionType.LeftShift);
                case FundamentalFunction.RightShift:
                    return ToInterfaceFunc<Func<T, int, T>>(typeof(IInteger<>), typeof(T), nameof(IntegerRightShift)) ?? ToOperatorFunc<T, int, T>(ExpressionType.RightShift);
                case FundamentalFunction.Pow:
                    {
                        // 同じ二項演算の関数群の初期化中なので info.Multiply は読まずに乗算を作成します。
                        var multiply = ToBinaryFunc<T>(info, FundamentalFunction.Multiply);
                        if (multiply == null) return null;
                        var one = info.ConstInt(1);
                        // Uses square-and-multiply over the bits of |y|. For x = 2 and y = 5
                        // (binary 101), result becomes 2 and power 4, then power 16, then result
                        // 32; the n > 1 test skips the final unused squaring. y = 0 returns one,
                        // and a negative y inverts the result with info.Reciprocal, which is read
                        // at call time.
                        return (x, y) =>
                        {
                            var result = one;
                            var power = x;
                            // Widening y to long before Math.Abs keeps int.MinValue from
                            // overflowing the absolute value.
                            for (long n = Math.Abs((long)y); n > 0; n >>= 1)
                            {
                                if ((n & 1) != 0) result = multiply(result, power);
                                if (n > 1) power = multiply(power, power);
                            }
                            return y < 0 ? info.Reciprocal(result) : result;
                        };
                    }
            }
            return null;
        }

        #endregion

        #region Differentiate

        /// <summary>
        /// 式木の中で「<paramref name="f"/>の<paramref name="x"/>による微分」を表す未評価の目印です。
        /// <see cref="Expression2"/>が微分できない部分式をこの呼び出しで包みます。
        /// </summary>
        /// <typeparam name="TF">微分される値の型を指定します。</typeparam>
        /// <typeparam name="TX">微分する変数の型を指定します。</typeparam>
        /// <param name="f">微分される値を指定します。</param>
        /// <param name="x">微分する変数を指定します。</param>
        /// <returns>値を返しません。</returns>
        /// <exception cref="NotSupportedException">常に発生します。目印は式木の中でのみ意味を持ち、値からは微分を求められません。</exception>
        public static TF Differentiate<TF, TX>(TF f, TX x)
        {
            // Any call throws, including one from a compiled tree that still contains this marker,
            // so an unresolved derivative cannot yield a value.
            throw new NotSupportedException("d f / d x cannot be evaluated from values; it marks an unresolved derivative in an expression tree.");
        }

        #endregion

        #region Builders

        /// <summary>
        /// 型が指定の数値インターフェイス(型引数が自身の型)を実装する場合、そのメソッドを呼び出す関数を作成します。
        /// </summary>
        /// <typeparam name="TDelegate">作成する関数の型を指定します。</typeparam>
        /// <param name="genericInterface">数値インターフェイスのジェネリック型定義を指定します。</param>
        /// <param name="type">演算の型を指定します。</param>
        /// <param name="methodName">呼び出しを行うこのクラスの非公開メソッド名を指定します。</param>
        /// <returns>作成した関数、実装していない場合は<see langword="null"/>を返します。</returns>
        private static TDelegate ToInterfaceFunc<TDelegate>(Type genericInterface, Type type, string methodName) where TDelegate : Delegate
        {
            // Only an interface whose type argument is T itself counts; a type that implements
            // INumeric over some other type does not match.
            var implemented = type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface && i.GetGenericArguments()[0] == type);
            if (!implemented) return null;
            // methodName must name a private static generic method of this class with one type
            // parameter. Its constraint holds because the interface was found above.
            var method = typeof(NumericCalculator).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type);
            return (TDelegate)Delegate.CreateDelegate(typeof(TDelegate), method);
        }

        /// <summary>
        /// 型の単項演算子による関数を作成します。
        /// </summary>
        /// <returns>作成した関数、演算子が定義されていない(または条件を満たさない)場合は<see langword="null"/>を返します。</returns>
        private static Func<T, T> ToOperatorFunc<T>(ExpressionType operation)
        {
            var x = Expression.Parameter(typeof(T), "x");
            UnaryExpression body;
            // MakeUnary reports a missing or unusable operator by throwing
            // InvalidOperationException or ArgumentException. Both become a null result, so the
            // caller can try another route.
            try
            {
                body = Expression.MakeUnary(operation, x, null);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            // An operator whose result type differs from T cannot form Func<T, T>, so it is
            // rejected.
            if (body.Type != typeof(T)) return null;
            // 型が定義する演算子のメソッドはそのまま、組み込みの演算子は公開メソッド(UnaryPlus<T>など)で返し、式木で使えるようにします。
            var method = IsExact(body.Method, typeof(T), typeof(T)) ? body.Method : GetOperatorMethod(operation, typeof(T));
            // For a built-in operator body.Method is null, so IsExact fails and GetOperatorMethod
            // supplies the matching generic method, such as Negate<T>.
            return (Func<T, T>)Delegate.CreateDelegate(typeof(Func<T, T>), method);
        }

        /// <summary>
        /// 型の二項演算子による関数を作成します。
        /// </summary>
        /// <returns>作成した関数、演算子が定義されていない(または条件を満たさない)か結果の型が<typeparamref name="TResult"/>でない場合は<see langword="null"/>を返します。</returns>
        private static Func<T1, T2, TResult> ToOperatorFunc<T1, T2, TResult>(ExpressionType operation)
        {
            var x = Expression.Parameter(typeof(T1), "x");
            var y = Expression.Parameter(typeof(T2), "y");
            BinaryExpression body;
            try
            {
                // MakeBinary throws when T1 and T2 have no matching operator; either exception
                // below means no function is made.
                body = Expression.MakeBinary(operation, x, y);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            // This check also separates the bool-returning logical operators from the others,
            // since AndAlso and OrElse request bool as TResult.
            if (body.Type != typeof(TResult)) return null;
            // 式木をコンパイルしたメソッドは実行環境によって公開メソッドに見えて式木で使えないため、
            // 型が定義する演算子のメソッドはそのまま、組み込みの演算子は公開メソッド(Add<T>など)で返します。
            var method = IsExact(body.Method, typeof(TResult), typeof(T1), typeof(T2)) ? body.Method : GetOperatorMethod(operation, typeof(T1));
            // GetOperatorMethod closes over T1 only. That suffices because each public operator
            // method has a single type parameter, with int fixed as the shift count and bool as
            // the logical result.
            return (Func<T1, T2, TResult>)Delegate.CreateDelegate(typeof(Func<T1, T2, TResult>), method);
        }

        /// <summary>
        /// 演算子のメソッドが指定の戻り値と引数の型をそのまま持つ(持ち上げられていない)かどうかを判別します。
        /// </summary>
        private static bool IsExact(MethodInfo method, Type returnType, params Type[] parameterTypes)
        {
            // Built-in operators have a null Method and fail here. So do lifted nullable
            // operators, whose Method keeps the non-nullable parameter types, and any operator
            // whose signature differs from the requested types.
            return method != null && method.IsPublic && method.IsStatic && method.ReturnType == returnType
                && method.GetParameters().Select(p => p.ParameterType).SequenceEqual(parameterTypes);
        }

        /// <summary>
        /// 演算の種類と同じ名前の公開メソッド(<see cref="Add{T}(T, T)"/>など)を型で閉じて取得します。
        /// </summary>
        private static MethodInfo GetOperatorMethod(ExpressionType operation, Type type)
        {
            // The lookup relies on ExpressionType names exactly matching the public methods below,
            // such as Add, LeftShift and OrElse. A renamed or overloaded method makes GetMethod
            // return null or throw.
            return typeof(NumericCalculator).GetMethod(operation.ToString(), BindingFlags.Public | BindingFlags.Static).MakeGenericMethod(type);
        }

        /// <summary>
        /// 型の組み込みの単項演算子をコンパイルした関数を、演算ごとに保持します。
        /// </summary>
        private static class UnaryOperator<T>
        {
            /// <summary>
            /// One dictionary exists per closed type T, so int and double each cache their own
            /// compiled lambdas, keyed by operation.
            /// </summary>
            private static readonly ConcurrentDictionary<ExpressionType, Func<T, T>> _functions = new ConcurrentDictionary<ExpressionType, Func<T, T>>();

            internal static T Invoke(ExpressionType operation, T x)
            {
                // GetOrAdd compiles on the first call for an operation; under contention the
                // factory may run more than once, but only one delegate is kept. If T lacks the
                // operator, MakeUnary throws inside the factory and nothing is cached.
                return _functions.GetOrAdd(operation, op =>
                {
                    var p = Expression.Parameter(typeof(T), "x");
                    // The method argument is null, so the tree uses the operator T defines or the
                    // built-in one for primitive types.
                    return Expression.Lambda<Func<T, T>>(Expression.MakeUnary(op, p, null), p).Compile();
                })(x);
            }
        }

        /// <summary>
        /// 型の組み込みの二項演算子をコンパイルした関数を、演算ごとに保持します。
        /// </summary>
        private static class BinaryOperator<T1, T2, TResult>
        {
            /// <summary>
            /// Each combination of operand and result types has its own cache, so
            /// BinaryOperator&lt;int, int, int&gt; and BinaryOperator&lt;int, int, bool&gt; are
            /// kept apart.
            /// </summary>
            private static readonly ConcurrentDictionary<ExpressionType, Func<T1, T2, TResult>> _functions = new ConcurrentDictionary<ExpressionType, Func<T1, T2, TResult>>();

            internal static TResult Invoke(ExpressionType operation, T1 x, T2 y)
            {
                // Compiles the two-parameter lambda on first use and reuses it afterwards, so
                // later calls cost a dictionary lookup and a delegate call.
                return _functions.GetOrAdd(operation, op =>
                {
                    var p = Expression.Parameter(typeof(T1), "x");
                    var q = Expression.Parameter(typeof(T2), "y");
                    return Expression.Lambda<Func<T1, T2, TResult>>(Expression.MakeBinary(op, p, q), p, q).Compile();
                })(x, y);
            }
        }

        #endregion

        #region Operators

        /// <summary>単項プラス演算子(+x)を実行します。</summary>
        public static T UnaryPlus<T>(T x) { return UnaryOperator<T>.Invoke(ExpressionType.UnaryPlus, x); }
        /// <summary>符号反転演算子(-x)を実行します。</summary>
        public static T Negate<T>(T x) { return UnaryOperator<T>.Invoke(ExpressionType.Negate, x); }
        /// <summary>否定演算子(!x、整数はビット反転)を実行します。</summary>
        public static T Not<T>(T x) { return UnaryOperator<T>.Invoke(ExpressionType.Not, x); }
        /// <summary>1 の補数演算子(~x)を実行します。</summary>
        public static T OnesComplement<T>(T x) { return UnaryOperator<T>.Invoke(ExpressionType.OnesComplement, x); }
        /// <summary>加算演算子(x + y)を実行します。</summary>
        public static T Add<T>(T x, T y) { return BinaryOperator<T, T, T>.Invoke(ExpressionType.Add, x, y); }
        /// <summary>減算演算子(x - y)を実行します。</summary>
        public static T Subtract<T>(T x, T y) { return BinaryOperator<T, T, T>.Invoke(ExpressionType.Subtract, x, y); }
        /// <summary>乗算演算子(x * y)を実行します。</summary>
        public static T Multiply<T>(T x, T y) { return BinaryOperator<T, T, T>.Invoke(ExpressionType.Multiply, x, y); }
        /// <summary>除算演算子(x / y)を実行します。</summary>
        public static T Divide<T>(T x, T y) { return BinaryOperator<T, T, T>.Invoke(ExpressionType.Divide, x, y); }
        /// <summary>剰余演算子(x % y)を実行します。</summary>
        public static T Modulo<T>(T x, T y) { return BinaryOperator<T, T, T>.Invoke(ExpressionType.Modulo, x, y); }
        /// <summary>累乗演算子を実行します。</summary>
        public static T Power<T>(T x, T y) { return BinaryOperator<T, T, T>.Invoke(ExpressionType.Power, x, y); }
        /// <summary>論理積演算子(x &amp; y)を実行します。</summary>
        public static T And<T>(T x, T y) { return BinaryOperator<T, T, T>.Invoke(ExpressionType.And, x, y); }
        /// <summary>論理和演算子(x | y)を実行します。</summary>
        public static T Or<T>(T x, T y) { return BinaryOperator<T, T, T>.Invoke(ExpressionType.Or, x, y); }
        /// <summary>排他的論理和演算子(x ^ y)を実行します。</summary>
        public static T ExclusiveOr<T>(T x, T y) { return BinaryOperator<T, T, T>.Invoke(ExpressionType.ExclusiveOr, x, y); }
        /// <summary>条件論理積演算子(x &amp;&amp; y)を実行します。</summary>
        public static bool AndAlso<T>(T x, T y) { return BinaryOperator<T, T, bool>.Invoke(ExpressionType.AndAlso, x, y); }
        /// <summary>条件論理和演算子(x || y)を実行します。</summary>
        public static bool OrElse<T>(T x, T y) { return BinaryOperator<T, T, bool>.Invoke(ExpressionType.OrElse, x, y); }
        /// <summary>左シフト演算子(x &lt;&lt; y)を実行します。</summary>
        public static T LeftShift<T>(T x, int y) { return BinaryOperator<T, int, T>.Invoke(ExpressionType.LeftShift, x, y); }
        /// <summary>右シフト演算子(x &gt;&gt; y)を実行します。</summary>
        public static T RightShift<T>(T x, int y) { return BinaryOperator<T, int, T>.Invoke(ExpressionType.RightShift, x, y); }

        #endregion

        #region Interface calls

        /// <summary>
        /// Unary plus returns the Cast property of x rather than calling a method.
        /// </summary>
        private static T NumericCast<T>(T x) where T : INumeric<T> { return x.Cast; }
        private static T NumericToMinus<T>(T x) where T : INumeric<T> { return x.ToMinus(); }
        private static T NumericToInverse<T>(T x) where T : INumeric<T> { return x.ToInverse(); }
        private static T NumericAdd<T>(T x, T y) where T : INumeric<T> { return x.Add(y); }
        /// <summary>
        /// Subtraction is built as addition of the negation, x + (-y), so it costs one ToMinus and
        /// one Add.
        /// </summary>
        private static T NumericSubtract<T>(T x, T y) where T : INumeric<T> { return x.Add(y.ToMinus()); }
        private static T NumericMultiply<T>(T x, T y) where T : INumeric<T> { return x.Multiply(y); }
        /// <summary>
        /// Division is multiplication by the inverse; 6 / 3 is computed as 6 * (1/3), so its result
        /// depends on what ToInverse returns.
        /// </summary>
        private static T NumericDivide<T>(T x, T y) where T : INumeric<T> { return x.Multiply(y.ToInverse()); }

        private static T BitValueNot<T>(T x) where T : IBitValue<T> { return x.Not(); }
        private static T BitValueOnesComplement<T>(T x) where T : IBitValue<T> { return x.OnesComplement(); }
        private static T BitValueAnd<T>(T x, T y) where T : IBitValue<T> { return x.And(y); }
        private static T BitValueOr<T>(T x, T y) where T : IBitValue<T> { return x.Or(y); }
        private static T BitValueXor<T>(T x, T y) where T : IBitValue<T> { return x.Xor(y); }

        private static T IntegerIncrement<T>(T x) where T : IInteger<T> { return x.Increment(); }
        private static T IntegerDecrement<T>(T x) where T : IInteger<T> { return x.Decrement(); }
        private static T IntegerMod<T>(T x, T y) where T : IInteger<T> { return x.Mod(y); }
        private static T IntegerLeftShift<T>(T x, int shift) where T : IInteger<T> { return x.Shift(shift); }
        /// <summary>
        /// Right shift is Shift with a negated count, so a right shift by 3 calls Shift(-3).
        /// </summary>
        private static T IntegerRightShift<T>(T x, int shift) where T : IInteger<T> { return x.Shift(-shift); }

        private static T FunctionalSqrt<T>(T x) where T : IFunctionalCalculable<T> { return x.Sqrt(); }
        private static T FunctionalExp<T>(T x) where T : IFunctionalCalculable<T> { return x.Exp(); }
        private static T FunctionalLn<T>(T x) where T : IFunctionalCalculable<T> { return x.Ln(); }
        /// <summary>
        /// The second argument is the new base, matching the binary Log slot's order of value, then
        /// base.
        /// </summary>
        private static T FunctionalLog<T>(T x, T newBase) where T : IFunctionalCalculable<T> { return x.Log(newBase); }
        private static T FunctionalPower<T>(T x, T power) where T : IFunctionalCalculable<T> { return x.Power(power); }
        private static T FunctionalSin<T>(T x) where T : IFunctionalCalculable<T> { return x.Sin(); }
        private static T FunctionalCos<T>(T x) where T : IFunctionalCalculable<T> { return x.Cos(); }
        private static T FunctionalTan<T>(T x) where T : IFunctionalCalculable<T> { return x.Tan(); }
        private static T FunctionalAsin<T>(T x) where T : IFunctionalCalculable<T> { return x.Asin(); }
        private static T FunctionalAcos<T>(T x) where T : IFunctionalCalculable<T> { return x.Acos(); }
        private static T FunctionalAtan<T>(T x) where T : IFunctionalCalculable<T> { return x.Atan(); }
        private static T FunctionalSinh<T>(T x) where T : IFunctionalCalculable<T> { return x.Sinh(); }
        private static T FunctionalCosh<T>(T x) where T : IFunctionalCalculable<T> { return x.Cosh(); }
        private static T FunctionalTanh<T>(T x) where T : IFunctionalCalculable<T> { return x.Tanh(); }

        #endregion
    }
}
