/*
 * Gives generic and Type-based access to per-type arithmetic, constants, parsing and text
 * formatting. Most members rely on the static OperationInfo<T>.Info instance of the closed type.
 * The generic helpers read that instance directly. The Type-taking overloads reach the generic
 * code through the reflection helpers ModuleInfo.InvokeStaticMethod, ChangeGenerics and
 * ChangeDeclaringGenerics, and some of them first check that the type is public. The nested
 * Func<T> class hands out operation delegates, either cached in its own static fields (built by
 * NumericCalculator from FundamentalFunction members) or read from the info; Invoke applies those
 * same delegates to values and Method returns their MethodInfo. The two properties at the end list
 * FundamentalFunction and FundamentalUnaryFunctions members without Undefined and Invalid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using PelsaVan.Numerics;
using PelsaVan.Reflection;
using PelsaVan.Text;

namespace PelsaVan
{
    /// <summary>
    /// Declares no fields of its own; the only cached state reachable from here lives in the nested
    /// Func&lt;T&gt; class, so every result comes from OperationInfo&lt;T&gt;.Info, those cached
    /// delegates or the arguments.
    /// </summary>
    public static class OperationInfo
    {

        #region object

#pragma warning disable 1591
        /// <summary>
        /// Both members hide the static object.Equals and object.ReferenceEquals that would
        /// otherwise be reachable through the class name, and EditorBrowsable Never keeps them out
        /// of completion lists; they forward to object, so their results match calling object
        /// directly.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }
#pragma warning restore 1591

        #endregion

        #region Info

        /// <summary>
        /// <para>指定型の演算情報を取得します。</para>
        /// <para>例：OperationInfo.Info{int}()</para>
        /// </summary>
        public static OperationInfo<T> Info<T>()
        {
            // The static Info of the closed OperationInfo<T> goes through ShouldNotBeNull here
            // rather than a null test; members that must tolerate a missing info, such as
            // ConstInvalid, TryParseCore and IsParseDefined, read OperationInfo<T>.Info directly
            // instead of calling this.
            return OperationInfo<T>.Info.ShouldNotBeNull();
        }

        /// <summary>
        /// <para>指定型の演算情報を取得します。</para>
        /// <para>使用可能な状態ではないとき <see langword="null"/>を返します。</para>
        /// <para>例：(OperationInfo{int})OperationInfo.Info(typeof(int))</para>
        /// </summary>
        public static object Info(Type baseType)
        {
            // Non-public types are refused before any reflection runs, and the caller gets null
            // instead of an info object; OutputFormat and InputFormat use that null to fall back
            // to their default formats.
            if (!baseType.IsPublicAccessLevel()) { return null; }
            // The Info property is located through an expression on OperationInfo<object>, moved
            // with ChangeDeclaringGenerics to the generic type built on baseType, and read with a
            // null target because the property is static; the result is returned as object, so
            // callers must cast it themselves.
            var info = ModuleInfo.GetProperty(() => OperationInfo<object>.Info).ChangeDeclaringGenerics(baseType).GetValue(null , null);
            return info;
        }


        #endregion

        #region Const

        /// <summary>
        /// 指定型の無効値を取得します。
        /// </summary>
        public static object InvalidObject(Type baseType)
        {
            // Same public-type gate as Info(Type): a non-public type gives null without reaching
            // the generic method.
            if (!baseType.IsPublicAccessLevel()) { return null; }
            // The lambda names ConstInvalid; ModuleInfo.InvokeStaticMethod receives it together
            // with baseType, and the value comes back boxed as object. If the call reaches
            // ConstInvalid for a type without info, the result is default of that type, which is
            // null for reference types.
            var value = ModuleInfo.InvokeStaticMethod(() => ConstInvalid<object>(), baseType);
            return value;
        }

        /// <summary>
        /// 指定型の演算情報の型を取得します。
        /// </summary>
        public static Type InfoType(Type baseType)
        {
            // Produces only a Type, not an instance: non-public types give null.
            if (!baseType.IsPublicAccessLevel()) { return null; }
            // The closed type OperationInfo<string> is passed to ChangeGenerics with baseType;
            // InputFormat below looks up a getter on the resulting type by name, so both must keep
            // returning the same kind of type.
            return typeof(OperationInfo<string>).ChangeGenerics(baseType);
        }

        /// <summary>
        /// <para>指定型の既定値を取得します。</para>
        /// <para>null参照可能型はnull、数値型は原則的に0、文字列はString.Emptyを返します。</para>
        /// </summary>
        public static T Zero<T>()
        {
            // Zero is ConstInt with 0, so what zero means for a given type, including the null and
            // empty-string cases in the summary, is decided by the info's ConstInt rather than
            // here.
            return ConstInt<T>(0);
        }
        /// <summary>
        /// 指定型の1を取得します。
        /// </summary>
        public static T One<T>()
        {
            // One is ConstInt with 1; like Zero it goes through Info<T>(), so it needs an info for
            // T.
            return ConstInt<T>(1);
        }

        /// <summary>
        /// 指定型の整数を表す値を取得します。
        /// </summary>
        public static T ConstInt<T>(int value)
        {
            // ConstInt, ConstReal, ConstPI and ConstE all take the info from Info<T>() and call
            // it, so none of them has a fallback for a type without info; only ConstInvalid below
            // has one.
            return Info<T>().ConstInt(value);
        }
        /// <summary>
        /// 指定型の実数を表す値を取得します。
        /// </summary>
        public static T ConstReal<T>(double value)
        {
            // The double is handed to the info's ConstReal unchanged; any rounding or conversion
            // to T happens inside the info.
            return Info<T>().ConstReal(value);
        }
        /// <summary>
        /// <para>円周率を取得します。</para>
        /// <para>指定型で円周率を表現できない場合は一番円周率に近くなる値を返します。</para>
        /// </summary>
        public static T ConstPI<T>()
        {
            // Which value is closest to pi for T is chosen by the info's ConstPI, not by this
            // wrapper.
            return Info<T>().ConstPI();
        }
        /// <summary>
        /// 自然対数の低を取得します。
        /// </summary>
        public static T ConstE<T>()
        {
            return Info<T>().ConstE();
        }
        /// <summary>
        /// 指定型の無効値を取得します。
        /// </summary>
        public static T ConstInvalid<T>()
        {
            // Reads OperationInfo<T>.Info directly instead of calling Info<T>(), so a missing info
            // is detected here.
            var info = OperationInfo<T>.Info;
            // With no info the result is default(T), e.g. 0 for int or null for a class type, and
            // ShouldNotBeNull is never reached; InvalidObject depends on this path for arbitrary
            // public types.
            if (info == null) { return default(T); }
            return info.ConstInvalid();
        }

        #endregion

        #region IsXXX

        /// <summary>
        /// 指定した数で表せる整数か確認します。
        /// <para>同様の確認をするのに、compareValue未満の時にIsMinus()で確認してもいいです。</para>
        /// </summary>
        public static bool IsSameValue<T>(T value, int compareValue)
        {
            // The integer comparison is done by the info's IsSameValue, so how fractional or
            // out-of-range values of T are treated is decided per type there.
            return Info<T>().IsSameValue(value, compareValue);
        }

        /// <summary>
        /// Invalid値か確認します。
        /// </summary>
        public static bool IsValid<T>(T value)
        {
            // Forwards to the info's IsValid; the rule for what counts as the invalid value
            // belongs to that info.
            return Info<T>().IsValid(value);
        }

        /// <summary>
        /// <para>指定値が0未満か確認します。</para>
        /// </summary>
        public static bool IsMinus<T>(T value)
        {
            // The info is fetched once and reused for both the zero constant and the Compare call.
            var info = Info<T>();
            // Only a strictly negative Compare result counts, so a value equal to ConstInt(0)
            // gives false; with the usual sign convention, int -3 against 0 is negative and gives
            // true.
            return info.Compare(value, info.ConstInt(0)) < 0;
        }

        #endregion

        #region NumberFormat

        /// <summary>
        /// 指定型の数値の一般的な出力形式を取得します。
        /// </summary>
        public static NumberFormat OutputFormat(Type baseType)
        {
            // Info(baseType) yields null for non-public types and whenever no info object comes
            // back.
            var info = Info(baseType);
            // In that null case the output format falls back to NumberFormats.DefaultInt, whatever
            // baseType is.
            if (info == null) { return NumberFormats.DefaultInt; }
            // The OutputFormat property is found through an expression on
            // OperationInfo<object>.Info, moved to baseType's info type with
            // ChangeDeclaringGenerics, and read from the info object obtained above; the cast
            // requires the property to return NumberFormat.
            var format = (NumberFormat)ModuleInfo.GetProperty(() => OperationInfo<object>.Info.OutputFormat).ChangeDeclaringGenerics(baseType).GetValue(info, null);
            return format;
        }

        /// <summary>
        /// 指定型の数値の一般的な入力形式を取得します。
        /// </summary>
        public static NumberFormat InputFormat(Type baseType)
        {
            // Same null handling as OutputFormat, but the fallback for reading is
            // NumberFormats.DefaultReadAny.
            var info = Info(baseType);
            if (info == null) { return NumberFormats.DefaultReadAny; }
            // The getter is found by name: MethodBase.GetCurrentMethod().Name is "InputFormat"
            // here, so "get_" + "InputFormat" gives "get_InputFormat", which is looked up on the
            // type from InfoType and invoked on info. Renaming this method changes the string and
            // the lookup, and InputFormat must stay a property on the info type.
            var format = (NumberFormat)InfoType(baseType).GetMethod("get_" + MethodBase.GetCurrentMethod().Name).Invoke(info, null);
            return format;
        }

        /// <summary>
        /// <para>指定したオブジェクトに相応しい変換をしてから文字列に変換します。</para>
        /// </summary>
        public static string ToString(object value)
        {
            // The NaN symbol always comes from int's output format, whatever type value has; it is
            // both the result for null and the text handed to the value-type conversion.
            var nan = OperationInfo<int>.Info.OutputFormat.Format.NaNSymbol;
            if (value == null) { return nan; }
            // The runtime type is taken from the instance, so a boxed Nullable<T> arrives either
            // as null (handled above) or as its underlying type, never as Nullable.
            var valueType = value.GetType();
            // Strings are handled before the IEnumerable branch because string implements
            // IEnumerable and would otherwise be split into characters and joined with spaces.
            if (valueType == typeof(string)) { return value.ToString(); }
            if (valueType.IsValueType)
            {
                // Value types are converted by OperationInfoConverter.ToStringOrNull for their
                // runtime type; the object array supplies the actual value and the NaN symbol as
                // the two arguments of that call.
                return ModuleInfo.InvokeStaticMethod(() => OperationInfoConverter.ToStringOrNull("", nan), valueType, new object[] { value, nan });
            }
            if (value is IEnumerable)
            {
                // The IEnumerable<object> cast succeeds for sequences of reference types through
                // covariance, and no Cast wrapper is needed; sequences of value types such as
                // int[] fail it and go through Cast<object>(), which boxes each element.
                var enumerable = value as IEnumerable<object> ?? ((value as IEnumerable).Cast<object>());
                // Each element goes through this same method, so nested sequences are expanded
                // recursively and null elements become the NaN symbol; an int[] with 1 and 2 sends
                // each element through the value-type branch and joins the two texts with " " by
                // ToSingleString.
                return enumerable.Select(ToString).ToSingleString(" ");
            }
            // Any other reference type, neither string nor enumerable, uses its own ToString.
            return value.ToString();
        }

        /// <summary>
        /// <para>指定型用に値を文字列に変換します</para>
        /// <para>第二引数を指定しないときはOutputFormatが使用されます。</para>
        /// <para>指定型の情報が利用できないとき、any型の引数にnull以外のものが渡されているときは"ValueIsNotExist"、指定された型とインスタンスの型が合っていなければ"TypeMisMach"、引数がnullのときnull文字または””を返します。</para>
        /// </summary>
        public static string ToStringFormated<T>(T value, NumberFormat format = null)
        {
            // Format precedence: an explicit format wins; otherwise T's info supplies
            // OutputFormat; when OperationInfo<T>.Info is null, IfNotNull yields
            // NumberFormats.DefaultFloat. The info is tested for null here instead of going
            // through ShouldNotBeNull, so types without info still get a format.
            format = format ?? TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(_ => _.OutputFormat, NumberFormats.DefaultFloat);
            // All conversion work, including the special outcomes listed in the summary, is done
            // by OperationInfoConverter.ToString with the format chosen above.
            var text = OperationInfoConverter.ToString(value, format);
            return text;
        }

        /// <summary>
        /// <para>指定した文字列が解釈可能なら変換して、解釈できないときは既定値を返します。</para>
        /// <para>主にどんな型が情報として与えられたときにナニをするとかそういうときに使います。</para>
        /// <para>boolはN, False ,None, Zero または 0 のときだけFalseでそれ以外のときTrueです。</para>
        /// <para>文字列はそのまま返します。</para>
        /// <para>その他の型は解釈可能な値または?, ／, *で返します。</para>
        /// </summary>
        public static object ParseOrDefault(string s, Type baseType, object @default = null, NumberFormat format = null)
        {
            // TryParseCore is reached for baseType through ModuleInfo.InvokeStaticMethod with s
            // and format as its arguments, and the boxed success/value pair it builds comes back
            // here.
            var kv = ModuleInfo.InvokeStaticMethod(() => OperationInfo.TryParseCore<int>(s, format), baseType, s, format);
            // Only a successful parse returns the parsed value; a failed parse or a type with no
            // info returns @default, which is null when not supplied.
            return kv.Key ? kv.Value : @default;
        }
        /// <summary>
        /// Private generic worker for ParseOrDefault: it packs the success flag and the value,
        /// boxed to object, into one KeyValuePair so that a single reflective call can return both.
        /// </summary>
        private static KeyValuePair<bool, object> TryParseCore<T>(string s, NumberFormat format = null)
        {
            var info = OperationInfo<T>.Info;
            // A type without info reports failure with a null value rather than calling anything
            // on the info, so ParseOrDefault falls back to its default.
            if (info == null) { return TypeInference.KeyValuePair(false, (object)null); }
            T value;
            // A null format is replaced by the info's InputFormat, the same property
            // InputFormat(Type) reads.
            var isSuccess = info.TryParse(s, format ?? info.InputFormat, out value);
            // On failure the pair still carries whatever TryParse left in value, but
            // ParseOrDefault ignores it because Key is false.
            return TypeInference.KeyValuePair(isSuccess, (object)value);
        }

        #endregion

        #region IsParseDefined

        /// <summary>
        /// 指定型の型情報の演算可能な
        /// </summary>
        public static bool IsParseDefined<T>()
        {
            // Reads OperationInfo<T>.Info directly, so a missing info gives false here instead of
            // reaching ShouldNotBeNull.
            var info = OperationInfo<T>.Info;
            if (info == null) { return false; }
            // With an info, its own IsParseDefined flag decides the answer.
            return info.IsParseDefined;
        }

        /// <summary>
        /// 引数の型情報が演算可能なものか確認します。
        /// </summary>
        public static bool IsParseDefined(Type baseType)
        {
            // Routes to the generic overload for baseType through ModuleInfo.InvokeStaticMethod;
            // unlike Info(Type), no public-type check is made before the call.
            var answer = ModuleInfo.InvokeStaticMethod(() => IsParseDefined<object>(), baseType);
            return answer;
        }

        #endregion

        #region Compare

        /// <summary>
        /// 文字列に変換してから比較します。
        /// </summary>
        public static int CompareByString<T>(T x, T y)
        {
            // Null ordering: a null x sorts before a non-null y and ties with a null y, giving -1
            // or 0.
            if (x == null)
            {
                if (y != null) { return -1; }
                return 0;
            }
            var xString = x.ToString();
            // When only y is null, yString stays null and string.Compare ranks the non-null
            // xString after it, so the result is positive.
            var yString = y == null ? null : y.ToString();
            // string.Compare without options is a culture-sensitive text order, not a numeric one:
            // for ints 10 and 9 the texts "10" and "9" compare as "10" first, so the result is
            // negative.
            return string.Compare(xString, yString);
        }

        /// <summary>
        /// nullの可能性のある値を比較します。
        /// x.CompareTo(y)が使用されます。
        /// </summary>
        public static int ValueCompare<T>(T x, T y)
            where T : IComparable<T>
        {
            // The null test only matters for reference types; for a value type T, x == null is
            // false and the branch is skipped.
            if (x == null)
            {
                if (y != null) { return -1; }
                return 0;
            }
            // Equality short-circuits to 0; otherwise the sign comes from x.CompareTo(y). A
            // non-null x with a null y reaches Equals and CompareTo with null, leaving that case
            // to T's own implementations.
            if (x.Equals(y)) { return 0; }
            return x.CompareTo(y);
        }

        #endregion

        #region Equals

        public static bool ObjectEquals<T>(T x, T y)
        {
            // A null x equals only a null y; otherwise the virtual object.Equals(object) of x
            // decides, which boxes y when T is a value type.
            if (x == null) { return y == null; }
            return x.Equals(y);
        }

        /// <summary>
        /// nullの可能性のある値を比較します。
        /// x.Equals(y)が使用されます。
        /// </summary>
        public static bool ValueEquals<T>(T x, T y)
            where T : IEquatable<T>
        {
            // The IEquatable<T> constraint makes x.Equals(y) bind to the Equals(T) overload, so
            // value types compare without boxing y; the null rule matches ObjectEquals.
            if (x == null) { return y == null; }
            return x.Equals(y);
        }

        #endregion

        #region Subtype

        /// <summary>
        /// Func型
        /// </summary>
        public static class Func<T>
        {
            #region object

#pragma warning disable 1591
            /// <summary>
            /// Same hiding of the static object members as on the outer class, applied to each
            /// closed Func&lt;T&gt;.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public new static bool Equals(object objA, object objB)
            {
                return object.Equals(objA, objB);
            }
            [EditorBrowsable(EditorBrowsableState.Never)]
            public static bool ReferenceEquals(object objA, object objB)
            {
                return object.ReferenceEquals(objA, objB);
            }
#pragma warning restore 1591

            #endregion

            #region ToXxx
            /// <summary>
            /// Static readonly delegates of Func&lt;T&gt; are created once for each closed T by
            /// NumericCalculator from FundamentalFunction members when that closed type is
            /// initialized. Because they are static initializers of one generic class, an exception
            /// from any builder surfaces as a TypeInitializationException on first use of
            /// Func&lt;T&gt; for that T. The Func properties, Invoke and Method all share these
            /// instances.
            /// </summary>
            internal static readonly Func<T, T> _Default = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.Default);
            /// <summary>
            /// _Zero and _One back ToZero and ToOne in Func, Invoke and Method; they are built from
            /// FundamentalFunction members rather than from the info's ConstInt.
            /// </summary>
            internal static readonly Func<T, T> _Zero = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.Zero);
            internal static readonly Func<T, T> _One = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.One);
            /// <summary>
            /// _ErrorToZero is shared by Func.ErrorToZero, Invoke.ErrorToZero and
            /// Method.ErrorToZero.
            /// </summary>
            internal static readonly Func<T, T> _ErrorToZero = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.ErrorToZero);
            /// <summary>
            /// Square is cached here, whereas most other unary operations are read from
            /// Info&lt;T&gt;() on every property access.
            /// </summary>
            internal static readonly Func<T, T> _Square = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.Square);

            #endregion

            #region ToXxx

            /// <summary>
            /// null参照可能型はnull、数値型は原則的に0、文字列はString.Emptyを返します。
            /// </summary>
            public static Func<T, T> ToDefault { get { return OperationInfo.Func<T>._Default.ShouldNotBeNull(); } }// (0)
            /// <summary>
            /// y=0
            /// </summary>
            public static Func<T, T> ToZero { get { return OperationInfo.Func<T>._Zero.ShouldNotBeNull(); } }// (0)
            /// <summary>
            /// y=1
            /// </summary>
            public static Func<T, T> ToOne { get { return OperationInfo.Func<T>._One.ShouldNotBeNull(); } }// (1)
            /// <summary>
            /// y=+x
            /// </summary>
            public static Func<T, T> UnaryPlus { get { return OperationInfo.Info<T>().UnaryPlus.ShouldNotBeNull(); } }// (+x)
            /// <summary>
            /// y=-x
            /// </summary>
            public static Func<T, T> Negate { get { return OperationInfo.Info<T>().Negate.ShouldNotBeNull(); } }// (-x)
            /// <summary>
            /// y=!x
            /// </summary>
            public static Func<T, T> Not { get { return OperationInfo.Info<T>().Not.ShouldNotBeNull(); } }// (!x)
            /// <summary>
            /// y=~x
            /// </summary>
            public static Func<T, T> OnesComplement { get { return OperationInfo.Info<T>().OnesComplement.ShouldNotBeNull(); } }// (~x)
            /// <summary>
            /// y=1/x
            /// </summary>
            public static Func<T, T> Reciprocal { get { return OperationInfo.Info<T>().Reciprocal.ShouldNotBeNull(); } }// (1/x)
            /// <summary>
            /// y=|x|
            /// </summary>
            public static Func<T, T> Abs { get { return OperationInfo.Info<T>().Abs.ShouldNotBeNull(); } }// (|x|)
            /// <summary>
            /// y=x^2
            /// </summary>
            public static Func<T, T> Square { get { return OperationInfo.Func<T>._Square.ShouldNotBeNull(); } }// (x^2)
            /// <summary>
            /// y=√x
            /// </summary>
            public static Func<T, T> Sqrt { get { return OperationInfo.Info<T>().Sqrt.ShouldNotBeNull(); } }// (√x)
            /// <summary>
            /// y=e^x
            /// </summary>
            public static Func<T, T> Exp { get { return OperationInfo.Info<T>().Exp.ShouldNotBeNull(); } }// (e^x)
            /// <summary>
            /// y=lnx
            /// </summary>
            public static Func<T, T> Ln { get { return OperationInfo.Info<T>().Ln.ShouldNotBeNull(); } }// (lnx)
            /// <summary>
            /// y=x+1
            /// </summary>
            public static Func<T, T> Increment { get { return OperationInfo.Info<T>().Increment.ShouldNotBeNull(); } }// (x+1)
            /// <summary>
            /// y=x-1
            /// </summary>
            public static Func<T, T> Decrement { get { return OperationInfo.Info<T>().Decrement.ShouldNotBeNull(); } }// (x-1)
            /// <summary>
            /// エラー値は0、それ以外の値はxを返します。
            /// </summary>
            public static Func<T, T> ErrorToZero { get { return OperationInfo.Func<T>._ErrorToZero.ShouldNotBeNull(); } }// (errortozero)
            /// <summary>
            /// y=sinx
            /// </summary>
            public static Func<T, T> Sin { get { return OperationInfo.Info<T>().Sin.ShouldNotBeNull(); } }// (sinx)
            /// <summary>
            /// y=cosx
            /// </summary>
            public static Func<T, T> Cos { get { return OperationInfo.Info<T>().Cos.ShouldNotBeNull(); } }// (cosx)
            /// <summary>
            /// y=tanx
            /// </summary>
            public static Func<T, T> Tan { get { return OperationInfo.Info<T>().Tan.ShouldNotBeNull(); } }// (tanx)
            /// <summary>
            /// y=sin^-1 x
            /// </summary>
            public static Func<T, T> Asin { get { return OperationInfo.Info<T>().Asin.ShouldNotBeNull(); } }// (sin^-1 x)
            /// <summary>
            /// y=cos^-1 x
            /// </summary>
            public static Func<T, T> Acos { get { return OperationInfo.Info<T>().Acos.ShouldNotBeNull(); } }// (cos^-1 x)
            /// <summary>
            /// y=tan^-1 x
            /// </summary>
            public static Func<T, T> Atan { get { return OperationInfo.Info<T>().Atan.ShouldNotBeNull(); } }// (tan^-1 x)
            /// <summary>
            /// y=sinhx
            /// </summary>
            public static Func<T, T> Sinh { get { return OperationInfo.Info<T>().Sinh.ShouldNotBeNull(); } }// (sinhx)
            /// <summary>
            /// y=coshx
            /// </summary>
            public static Func<T, T> Cosh { get { return OperationInfo.Info<T>().Cosh.ShouldNotBeNull(); } }// (coshx)
            /// <summary>
            /// y=tanhx
            /// </summary>
            public static Func<T, T> Tanh { get { return OperationInfo.Info<T>().Tanh.ShouldNotBeNull(); } }// (tanhx)
            /// <summary>
            /// y=REAL(x)
            /// </summary>
            public static Func<T, T> Real { get { return OperationInfo.Func<T>._Real.ShouldNotBeNull(); } }// (REAL(x))
            /// <summary>
            /// y=IMAG(x)
            /// </summary>
            public static Func<T, T> Imaginary { get { return OperationInfo.Func<T>._Imaginary.ShouldNotBeNull(); } }// (IMAG(x))
            /// <summary>
            /// y=ABS(x)
            /// </summary>
            public static Func<T, T> Magnitude { get { return OperationInfo.Func<T>._Magnitude.ShouldNotBeNull(); } }// (ABS(x))
            /// <summary>
            /// y=PHASE(x)
            /// </summary>
            public static Func<T, T> Phase { get { return OperationInfo.Func<T>._Phase.ShouldNotBeNull(); } }// (PHASE(x))
            /// <summary>
            /// y=CONJUGATE(x)
            /// </summary>
            public static Func<T, T> Conjugate { get { return OperationInfo.Func<T>._Conjugate.ShouldNotBeNull(); } }// (CONJUGATE(x))
            /// <summary>
            /// Real, Imaginary, Magnitude, Phase and Conjugate are also cached; the properties
            /// above refer to these later fields without trouble because all static initializers of
            /// Func&lt;T&gt; run before any of its members is used.
            /// </summary>
            internal static readonly Func<T, T> _Real = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.Real);
            internal static readonly Func<T, T> _Imaginary = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.Imaginary);
            internal static readonly Func<T, T> _Magnitude = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.Magnitude);
            internal static readonly Func<T, T> _Phase = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.Phase);
            internal static readonly Func<T, T> _Conjugate = NumericCalculator.ToUnaryFunc<T>(FundamentalFunction.Conjugate);

            /// <summary>
            /// x+y
            /// </summary>
            public static Func<T, T, T> Add { get { return OperationInfo.Info<T>().Add.ShouldNotBeNull(); } }// (x+y)
            /// <summary>
            /// x-y
            /// </summary>
            public static Func<T, T, T> Subtract { get { return OperationInfo.Info<T>().Subtract.ShouldNotBeNull(); } }// (x-y)
            /// <summary>
            /// x*y
            /// </summary>
            public static Func<T, T, T> Multiply { get { return OperationInfo.Info<T>().Multiply.ShouldNotBeNull(); } }// (x*y)
            /// <summary>
            /// x/y
            /// </summary>
            public static Func<T, T, T> Divide { get { return OperationInfo.Info<T>().Divide.ShouldNotBeNull(); } }// (x/y)
            /// <summary>
            /// x%y
            /// </summary>
            public static Func<T, T, T> Modulo { get { return OperationInfo.Info<T>().Modulo.ShouldNotBeNull(); } }// (x%y)
            /// <summary>
            /// x^y
            /// </summary>
            public static Func<T, T, T> Power { get { return OperationInfo.Info<T>().Power.ShouldNotBeNull(); } }// (x^y)
            /// <summary>
            /// xのyの対数
            /// </summary>
            public static Func<T, T, T> Log { get { return OperationInfo.Info<T>().Log.ShouldNotBeNull(); } }// (xのyの対数)
            /// <summary>
            /// x&amp;y
            /// </summary>
            public static Func<T, T, T> And { get { return OperationInfo.Info<T>().And.ShouldNotBeNull(); } }// (x&amp;y)
            /// <summary>
            /// x|y
            /// </summary>
            public static Func<T, T, T> Or { get { return OperationInfo.Info<T>().Or.ShouldNotBeNull(); } }// (x|y)
            /// <summary>
            /// x^|y
            /// </summary>
            public static Func<T, T, T> ExclusiveOr { get { return OperationInfo.Info<T>().ExclusiveOr.ShouldNotBeNull(); } }// (x^|y)
            /// <summary>
            /// x(if x!=null)else y
            /// </summary>
            public static Func<T, T, T> Coalesce { get { return OperationInfo.Func<T>._Coalesce.ShouldNotBeNull(); } }// (x(if x!=null)else y)
            /// <summary>
            /// Coalesce is the only T-valued binary operation cached here; Add through ExclusiveOr
            /// are read from the info on each access.
            /// </summary>
            internal static readonly Func<T, T, T> _Coalesce = NumericCalculator.ToBinaryFunc<T>(FundamentalFunction.Coalesce);
            /// <summary>
            /// x==y
            /// </summary>
            public static Func<T, T, bool> Equal { get { return OperationInfo.Func<T>._Equal.ShouldNotBeNull(); } }// (x==y)
            /// <summary>
            /// x!=y
            /// </summary>
            public static Func<T, T, bool> NotEqual { get { return OperationInfo.Func<T>._NotEqual.ShouldNotBeNull(); } }// (x!=y)
            /// <summary>
            /// x&gt;=y
            /// </summary>
            public static Func<T, T, bool> GreaterThanOrEqual { get { return OperationInfo.Func<T>._GreaterThanOrEqual.ShouldNotBeNull(); } }// (x&gt;=y)
            /// <summary>
            /// x&gt;y
            /// </summary>
            public static Func<T, T, bool> GreaterThan { get { return OperationInfo.Func<T>._GreaterThan.ShouldNotBeNull(); } }// (x&gt;y)
            /// <summary>
            /// x&lt;y
            /// </summary>
            public static Func<T, T, bool> LessThan { get { return OperationInfo.Func<T>._LessThan.ShouldNotBeNull(); } }// (x&lt;y)
            /// <summary>
            /// x&lt;=y
            /// </summary>
            public static Func<T, T, bool> LessThanOrEqual { get { return OperationInfo.Func<T>._LessThanOrEqual.ShouldNotBeNull(); } }// (x&lt;=y)
            /// <summary>
            /// x&amp;&amp;y
            /// </summary>
            public static Func<T, T, bool> AndAlso { get { return OperationInfo.Info<T>().AndAlso.ShouldNotBeNull(); } }// (x&amp;&amp;y)
            /// <summary>
            /// x||y
            /// </summary>
            public static Func<T, T, bool> OrElse { get { return OperationInfo.Info<T>().OrElse.ShouldNotBeNull(); } }// (x||y)
            /// <summary>
            /// x&lt;&lt;y
            /// </summary>
            public static Func<T, int, T> LeftShift { get { return OperationInfo.Info<T>().LeftShift.ShouldNotBeNull(); } }// (x&lt;&lt;y)
            /// <summary>
            /// x&gt;&gt;y
            /// </summary>
            public static Func<T, int, T> RightShift { get { return OperationInfo.Info<T>().RightShift.ShouldNotBeNull(); } }// (x&gt;&gt;y)
            /// <summary>
            /// x^y
            /// </summary>
            public static Func<T, int, T> Pow { get { return OperationInfo.Info<T>().Pow.ShouldNotBeNull(); } }// (x^y) // ^ y を xのy乗にする
            /// <summary>
            /// All six comparisons come from ToBinaryBooleanFunc and are cached, while AndAlso and
            /// OrElse, also bool-valued, are read from the info.
            /// </summary>
            internal static readonly Func<T, T, bool> _Equal = NumericCalculator.ToBinaryBooleanFunc<T>(FundamentalFunction.Equal);
            internal static readonly Func<T, T, bool> _NotEqual = NumericCalculator.ToBinaryBooleanFunc<T>(FundamentalFunction.NotEqual);
            internal static readonly Func<T, T, bool> _GreaterThanOrEqual = NumericCalculator.ToBinaryBooleanFunc<T>(FundamentalFunction.GreaterThanOrEqual);
            internal static readonly Func<T, T, bool> _GreaterThan = NumericCalculator.ToBinaryBooleanFunc<T>(FundamentalFunction.GreaterThan);
            internal static readonly Func<T, T, bool> _LessThan = NumericCalculator.ToBinaryBooleanFunc<T>(FundamentalFunction.LessThan);
            internal static readonly Func<T, T, bool> _LessThanOrEqual = NumericCalculator.ToBinaryBooleanFunc<T>(FundamentalFunction.LessThanOrEqual);
            #endregion
        }

        /// <summary>
        /// Applies the Func&lt;T&gt; delegates directly to values, with T inferred from the
        /// arguments; each call fetches the delegate again, either from a cached Func&lt;T&gt;
        /// field or from Info&lt;T&gt;(), and passes it through ShouldNotBeNull before invoking it.
        /// </summary>
        public static class Invoke
        {
            #region object

#pragma warning disable 1591
            [EditorBrowsable(EditorBrowsableState.Never)]
            public new static bool Equals(object objA, object objB)
            {
                return object.Equals(objA, objB);
            }
            [EditorBrowsable(EditorBrowsableState.Never)]
            public static bool ReferenceEquals(object objA, object objB)
            {
                return object.ReferenceEquals(objA, objB);
            }
#pragma warning restore 1591

            #endregion

            #region ToXxx

            /// <summary>
            /// null参照可能型はnull、数値型は原則的に0、文字列はString.Emptyを返します。
            /// </summary>
            public static T ToDefault<T>(T value)
            {
                // Reads the cached field directly instead of going through the Func<T>.ToDefault
                // property; both paths end in the same delegate instance.
                return OperationInfo.Func<T>._Default.ShouldNotBeNull().Invoke(value);
            }// (0)
            /// <summary>
            /// y=0
            /// </summary>
            public static T ToZero<T>(T value)
            {
                return OperationInfo.Func<T>._Zero.ShouldNotBeNull().Invoke(value);
            }// (0)
            /// <summary>
            /// y=1
            /// </summary>
            public static T ToOne<T>(T value)
            {
                return OperationInfo.Func<T>._One.ShouldNotBeNull().Invoke(value);
            }// (1)
            /// <summary>
            /// y=+x
            /// </summary>
            public static T UnaryPlus<T>(T value)
            {
                // Info path: the info is looked up on every call and its UnaryPlus delegate is
                // invoked with value; Negate through Tanh, except Square and ErrorToZero, follow
                // this same path.
                return OperationInfo.Info<T>().UnaryPlus.ShouldNotBeNull().Invoke(value);
            }// (+x)
            /// <summary>
            /// y=-x
            /// </summary>
            public static T Negate<T>(T value)
            {
                return OperationInfo.Info<T>().Negate.ShouldNotBeNull().Invoke(value);
            }// (-x)
            /// <summary>
            /// y=!x
            /// </summary>
            public static T Not<T>(T value)
            {
                return OperationInfo.Info<T>().Not.ShouldNotBeNull().Invoke(value);
            }// (!x)
            /// <summary>
            /// y=~x
            /// </summary>
            public static T OnesComplement<T>(T value)
            {
                return OperationInfo.Info<T>().OnesComplement.ShouldNotBeNull().Invoke(value);
            }// (~x)
            /// <summary>
            /// y=1/x
            /// </summary>
            public static T Reciprocal<T>(T value)
            {
                // Reciprocal is the info's own delegate, so what happens for a zero value depends
                // on that delegate; this wrapper adds no check.
                return OperationInfo.Info<T>().Reciprocal.ShouldNotBeNull().Invoke(value);
            }// (1/x)
            /// <summary>
            /// y=|x|
            /// </summary>
            public static T Abs<T>(T value)
            {
                return OperationInfo.Info<T>().Abs.ShouldNotBeNull().Invoke(value);
            }// (|x|)
            /// <summary>
            /// y=x^2
            /// </summary>
            public static T Square<T>(T value)
            {
                // Square uses the cached Func<T>._Square, like the ToDefault family, not an info
                // delegate.
                return OperationInfo.Func<T>._Square.ShouldNotBeNull().Invoke(value);
            }// (x^2)
            /// <summary>
            /// y=√x
            /// </summary>
            public static T Sqrt<T>(T value)
            {
                return OperationInfo.Info<T>().Sqrt.ShouldNotBeNull().Invoke(value);
            }// (√x)
            /// <summary>
            /// y=e^x
            /// </summary>
            public static T Exp<T>(T value)
            {
                return OperationInfo.Info<T>().Exp.ShouldNotBeNull().Invoke(value);
            }// (e^x)
            /// <summary>
            /// y=lnx
            /// </summary>
            public static T Ln<T>(T value)
            {
                return OperationInfo.Info<T>().Ln.ShouldNotBeNull().Invoke(value);
            }// (lnx)
            /// <summary>
            /// y=x+1
            /// </summary>
            public static T Increment<T>(T value)
            {
                return OperationInfo.Info<T>().Increment.ShouldNotBeNull().Invoke(value);
            }// (x+1)
            /// <summary>
            /// y=x-1
            /// </summary>
            public static T Decrement<T>(T value)
            {
                return OperationInfo.Info<T>().Decrement.ShouldNotBeNull().Invoke(value);
            }// (x-1)
            /// <summary>
            /// エラー値は0、それ以外の値はxを返します。
            /// </summary>
            public static T ErrorToZero<T>(T value)
            {
                // ErrorToZero also comes from the cached field, so it works through
                // NumericCalculator's delegate and not through any info member.
                return OperationInfo.Func<T>._ErrorToZero.ShouldNotBeNull().Invoke(value);
            }// (errortozero)
            /// <summary>
            /// y=sinx
            /// </summary>
            public static T Sin<T>(T value)
            {
                return OperationInfo.Info<T>().Sin.ShouldNotBeNull().Invoke(value);
            }// (sinx)
            /// <summary>
            /// y=cosx
            /// </summary>
            public static T Cos<T>(T value)
            {
                return OperationInfo.Info<T>().Cos.ShouldNotBeNull().Invoke(value);
            }// (cosx)
            /// <summary>
            /// y=tanx
            /// </summary>
            public static T Tan<T>(T value)
            {
                return OperationInfo.Info<T>().Tan.ShouldNotBeNull().Invoke(value);
            }// (tanx)
            /// <summary>
            /// y=sin^-1 x
            /// </summary>
            public static T Asin<T>(T value)
            {
                return OperationInfo.Info<T>().Asin.ShouldNotBeNull().Invoke(value);
            }// (sin^-1 x)
            /// <summary>
            /// y=cos^-1 x
            /// </summary>
            public static T Acos<T>(T value)
            {
                return OperationInfo.Info<T>().Acos.ShouldNotBeNull().Invoke(value);
            }// (cos^-1 x)
            /// <summary>
            /// y=tan^-1 x
            /// </summary>
            public static T Atan<T>(T value)
            {
                return OperationInfo.Info<T>().Atan.ShouldNotBeNull().Invoke(value);
            }// (tan^-1 x)
            /// <summary>
            /// y=sinhx
            /// </summary>
            public static T Sinh<T>(T value)
            {
                return OperationInfo.Info<T>().Sinh.ShouldNotBeNull().Invoke(value);
            }// (sinhx)
            /// <summary>
            /// y=coshx
            /// </summary>
            public static T Cosh<T>(T value)
            {
                return OperationInfo.Info<T>().Cosh.ShouldNotBeNull().Invoke(value);
            }// (coshx)
            /// <summary>
            /// y=tanhx
            /// </summary>
            public static T Tanh<T>(T value)
            {
                return OperationInfo.Info<T>().Tanh.ShouldNotBeNull().Invoke(value);
            }// (tanhx)
            /// <summary>
            /// y=REAL(x)
            /// </summary>
            public static T Real<T>(T value)
            {
                // Real, Imaginary, Magnitude, Phase and Conjugate all use the cached Func<T>
                // fields built from FundamentalFunction members.
                return OperationInfo.Func<T>._Real.ShouldNotBeNull().Invoke(value);
            }// (REAL(x))
            /// <summary>
            /// y=IMAG(x)
            /// </summary>
            public static T Imaginary<T>(T value)
            {
                return OperationInfo.Func<T>._Imaginary.ShouldNotBeNull().Invoke(value);
            }// (IMAG(x))
            /// <summary>
            /// y=ABS(x)
            /// </summary>
            public static T Magnitude<T>(T value)
            {
                return OperationInfo.Func<T>._Magnitude.ShouldNotBeNull().Invoke(value);
            }// (ABS(x))
            /// <summary>
            /// y=PHASE(x)
            /// </summary>
            public static T Phase<T>(T value)
            {
                return OperationInfo.Func<T>._Phase.ShouldNotBeNull().Invoke(value);
            }// (PHASE(x))
            /// <summary>
            /// y=CONJUGATE(x)
            /// </summary>
            public static T Conjugate<T>(T value)
            {
                return OperationInfo.Func<T>._Conjugate.ShouldNotBeNull().Invoke(value);
            }// (CONJUGATE(x))

            /// <summary>
            /// x+y
            /// </summary>
            public static T Add<T>(T x, T y)
            {
                // Binary operations take both operands as T, and the delegate receives x first and
                // y second, so Subtract and Divide compute x minus y and x divided by y.
                return OperationInfo.Info<T>().Add.ShouldNotBeNull().Invoke(x, y);
            }// (x+y)
            /// <summary>
            /// x-y
            /// </summary>
            public static T Subtract<T>(T x, T y)
            {
                return OperationInfo.Info<T>().Subtract.ShouldNotBeNull().Invoke(x, y);
            }// (x-y)
            /// <summary>
            /// x*y
            /// </summary>
            public static T Multiply<T>(T x, T y)
            {
                return OperationInfo.Info<T>().Multiply.ShouldNotBeNull().Invoke(x, y);
            }// (x*y)
            /// <summary>
            /// x/y
            /// </summary>
            public static T Divide<T>(T x, T y)
            {
                // Division by zero is left to the info's Divide delegate; nothing here tests y.
                return OperationInfo.Info<T>().Divide.ShouldNotBeNull().Invoke(x, y);
            }// (x/y)
            /// <summary>
            /// x%y
            /// </summary>
            public static T Modulo<T>(T x, T y)
            {
                return OperationInfo.Info<T>().Modulo.ShouldNotBeNull().Invoke(x, y);
            }// (x%y)
            /// <summary>
            /// x^y
            /// </summary>
            public static T Power<T>(T x, T y)
            {
                // Power takes a T exponent, while Pow further down takes an int exponent; both
                // delegates come from the info.
                return OperationInfo.Info<T>().Power.ShouldNotBeNull().Invoke(x, y);
            }// (x^y)
            /// <summary>
            /// xのyの対数
            /// </summary>
            public static T Log<T>(T x, T y)
            {
                // The operands go to the info's Log delegate in the order x, y; which one serves
                // as the base is decided there.
                return OperationInfo.Info<T>().Log.ShouldNotBeNull().Invoke(x, y);
            }// (xのyの対数)
            /// <summary>
            /// x&amp;y
            /// </summary>
            public static T And<T>(T x, T y)
            {
                return OperationInfo.Info<T>().And.ShouldNotBeNull().Invoke(x, y);
            }// (x&amp;y)
            /// <summary>
            /// x|y
            /// </summary>
            public static T Or<T>(T x, T y)
            {
                return OperationInfo.Info<T>().Or.ShouldNotBeNull().Invoke(x, y);
            }// (x|y)
            /// <summary>
            /// x^|y
            /// </summary>
            public static T ExclusiveOr<T>(T x, T y)
            {
                return OperationInfo.Info<T>().ExclusiveOr.ShouldNotBeNull().Invoke(x, y);
            }// (x^|y)
            /// <summary>
            /// x(if x!=null)else y
            /// </summary>
            public static T Coalesce<T>(T x, T y)
            {
                // Coalesce comes from the cached ToBinaryFunc delegate, not from the info.
                return OperationInfo.Func<T>._Coalesce.ShouldNotBeNull().Invoke(x, y);
            }// (x(if x!=null)else y)
            /// <summary>
            /// x==y
            /// </summary>
            public static bool Equal<T>(T x, T y)
            {
                // Equal, NotEqual and the four ordering comparisons return bool from the cached
                // ToBinaryBooleanFunc delegates.
                return OperationInfo.Func<T>._Equal.ShouldNotBeNull().Invoke(x, y);
            }// (x==y)
            /// <summary>
            /// x!=y
            /// </summary>
            public static bool NotEqual<T>(T x, T y)
            {
                return OperationInfo.Func<T>._NotEqual.ShouldNotBeNull().Invoke(x, y);
            }// (x!=y)
            /// <summary>
            /// x&gt;=y
            /// </summary>
            public static bool GreaterThanOrEqual<T>(T x, T y)
            {
                return OperationInfo.Func<T>._GreaterThanOrEqual.ShouldNotBeNull().Invoke(x, y);
            }// (x&gt;=y)
            /// <summary>
            /// x&gt;y
            /// </summary>
            public static bool GreaterThan<T>(T x, T y)
            {
                return OperationInfo.Func<T>._GreaterThan.ShouldNotBeNull().Invoke(x, y);
            }// (x&gt;y)
            /// <summary>
            /// x&lt;y
            /// </summary>
            public static bool LessThan<T>(T x, T y)
            {
                return OperationInfo.Func<T>._LessThan.ShouldNotBeNull().Invoke(x, y);
            }// (x&lt;y)
            /// <summary>
            /// x&lt;=y
            /// </summary>
            public static bool LessThanOrEqual<T>(T x, T y)
            {
                return OperationInfo.Func<T>._LessThanOrEqual.ShouldNotBeNull().Invoke(x, y);
            }// (x&lt;=y)
            /// <summary>
            /// x&amp;&amp;y
            /// </summary>
            public static bool AndAlso<T>(T x, T y)
            {
                // AndAlso and OrElse return bool too, but their delegates are read from the info
                // on each call.
                return OperationInfo.Info<T>().AndAlso.ShouldNotBeNull().Invoke(x, y);
            }// (x&amp;&amp;y)
            /// <summary>
            /// x||y
            /// </summary>
            public static bool OrElse<T>(T x, T y)
            {
                return OperationInfo.Info<T>().OrElse.ShouldNotBeNull().Invoke(x, y);
            }// (x||y)
            /// <summary>
            /// x&lt;&lt;y
            /// </summary>
            public static T LeftShift<T>(T x, int y)
            {
                // The shift count is a plain int, not T, matching the Func<T, int, T> shape of
                // LeftShift and RightShift.
                return OperationInfo.Info<T>().LeftShift.ShouldNotBeNull().Invoke(x, y);
            }// (x&lt;&lt;y)
            /// <summary>
            /// x&gt;&gt;y
            /// </summary>
            public static T RightShift<T>(T x, int y)
            {
                return OperationInfo.Info<T>().RightShift.ShouldNotBeNull().Invoke(x, y);
            }// (x&gt;&gt;y)
            /// <summary>
            /// x^y
            /// </summary>
            public static T Pow<T>(T x, int y)
            {
                // The int exponent goes unchanged to the info's Pow delegate.
                return OperationInfo.Info<T>().Pow.ShouldNotBeNull().Invoke(x, y);
            }// (x^y)
            #endregion
        }

        /// <summary>
        /// Returns the MethodInfo behind each delegate through GetPublicMethod, in a generic form
        /// and a Type form. Unlike Func and Invoke, the info-backed generic members test for a
        /// missing info and return null themselves instead of using ShouldNotBeNull.
        /// </summary>
        public static class Method
        {
            #region object

#pragma warning disable 1591
            [EditorBrowsable(EditorBrowsableState.Never)]
            public new static bool Equals(object objA, object objB)
            {
                return object.Equals(objA, objB);
            }
            [EditorBrowsable(EditorBrowsableState.Never)]
            public static bool ReferenceEquals(object objA, object objB)
            {
                return object.ReferenceEquals(objA, objB);
            }
#pragma warning restore 1591

            #endregion

            #region ToXxx

            /// <summary>
            /// null参照可能型はnull、数値型は原則的に0、文字列はString.Emptyを返します。
            /// </summary>
            public static MethodInfo ToDefault<T>()
            {
                // Cached delegates are asked for their method directly, with no ShouldNotBeNull on
                // the field.
                return OperationInfo.Func<T>._Default.GetPublicMethod();
            }// (0)
            /// <summary>
            /// y=0
            /// </summary>
            public static MethodInfo ToZero<T>()
            {
                return OperationInfo.Func<T>._Zero.GetPublicMethod();
            }// (0)
            /// <summary>
            /// y=1
            /// </summary>
            public static MethodInfo ToOne<T>()
            {
                return OperationInfo.Func<T>._One.GetPublicMethod();
            }// (1)
            /// <summary>
            /// y=+x
            /// </summary>
            public static MethodInfo UnaryPlus<T>()
            {
                // Cash<OperationInfo<T>> receives OperationInfo<T>.Info, and IfNotNull returns the
                // GetPublicMethod result of its UnaryPlus delegate when the info exists, or a null
                // MethodInfo when it does not; every other info-backed member below has this form.
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.UnaryPlus.GetPublicMethod(), (MethodInfo)null);
            }// (+x)
            /// <summary>
            /// y=-x
            /// </summary>
            public static MethodInfo Negate<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Negate.GetPublicMethod(), (MethodInfo)null);
            }// (-x)
            /// <summary>
            /// y=!x
            /// </summary>
            public static MethodInfo Not<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Not.GetPublicMethod(), (MethodInfo)null);
            }// (!x)
            /// <summary>
            /// y=~x
            /// </summary>
            public static MethodInfo OnesComplement<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.OnesComplement.GetPublicMethod(), (MethodInfo)null);
            }// (~x)
            /// <summary>
            /// y=1/x
            /// </summary>
            public static MethodInfo Reciprocal<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Reciprocal.GetPublicMethod(), (MethodInfo)null);
            }// (1/x)
            /// <summary>
            /// y=|x|
            /// </summary>
            public static MethodInfo Abs<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Abs.GetPublicMethod(), (MethodInfo)null);
            }// (|x|)
            /// <summary>
            /// y=x^2
            /// </summary>
            public static MethodInfo Square<T>()
            {
                // Square reads the cached field, so it does not depend on an info for T.
                return OperationInfo.Func<T>._Square.GetPublicMethod();
            }// (x^2)
            /// <summary>
            /// y=√x
            /// </summary>
            public static MethodInfo Sqrt<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Sqrt.GetPublicMethod(), (MethodInfo)null);
            }// (√x)
            /// <summary>
            /// y=e^x
            /// </summary>
            public static MethodInfo Exp<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Exp.GetPublicMethod(), (MethodInfo)null);
            }// (e^x)
            /// <summary>
            /// y=lnx
            /// </summary>
            public static MethodInfo Ln<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Ln.GetPublicMethod(), (MethodInfo)null);
            }// (lnx)
            /// <summary>
            /// y=x+1
            /// </summary>
            public static MethodInfo Increment<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Increment.GetPublicMethod(), (MethodInfo)null);
            }// (x+1)
            /// <summary>
            /// y=x-1
            /// </summary>
            public static MethodInfo Decrement<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Decrement.GetPublicMethod(), (MethodInfo)null);
            }// (x-1)
            /// <summary>
            /// エラー値は0、それ以外の値はxを返します。
            /// </summary>
            public static MethodInfo ErrorToZero<T>()
            {
                // ErrorToZero likewise comes from the cached Func<T> field rather than from the
                // info.
                return OperationInfo.Func<T>._ErrorToZero.GetPublicMethod();
            }// (errortozero)
            /// <summary>
            /// y=sinx
            /// </summary>
            public static MethodInfo Sin<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Sin.GetPublicMethod(), (MethodInfo)null);
            }// (sinx)
            /// <summary>
            /// y=cosx
            /// </summary>
            public static MethodInfo Cos<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Cos.GetPublicMethod(), (MethodInfo)null);
            }// (cosx)
            /// <summary>
            /// y=tanx
            /// </summary>
            public static MethodInfo Tan<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Tan.GetPublicMethod(), (MethodInfo)null);
            }// (tanx)
            /// <summary>
            /// y=sin^-1 x
            /// </summary>
            public static MethodInfo Asin<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Asin.GetPublicMethod(), (MethodInfo)null);
            }// (sin^-1 x)
            /// <summary>
            /// y=cos^-1 x
            /// </summary>
            public static MethodInfo Acos<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Acos.GetPublicMethod(), (MethodInfo)null);
            }// (cos^-1 x)
            /// <summary>
            /// y=tan^-1 x
            /// </summary>
            public static MethodInfo Atan<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Atan.GetPublicMethod(), (MethodInfo)null);
            }// (tan^-1 x)
            /// <summary>
            /// y=sinhx
            /// </summary>
            public static MethodInfo Sinh<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Sinh.GetPublicMethod(), (MethodInfo)null);
            }// (sinhx)
            /// <summary>
            /// y=coshx
            /// </summary>
            public static MethodInfo Cosh<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Cosh.GetPublicMethod(), (MethodInfo)null);
            }// (coshx)
            /// <summary>
            /// y=tanhx
            /// </summary>
            public static MethodInfo Tanh<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Tanh.GetPublicMethod(), (MethodInfo)null);
            }// (tanhx)
            /// <summary>
            /// y=REAL(x)
            /// </summary>
            public static MethodInfo Real<T>()
            {
                // Real through Conjugate take their MethodInfo from the cached Func<T> fields, so
                // a missing info does not turn these into null.
                return OperationInfo.Func<T>._Real.GetPublicMethod();
            }// (REAL(x))
            /// <summary>
            /// y=IMAG(x)
            /// </summary>
            public static MethodInfo Imaginary<T>()
            {
                return OperationInfo.Func<T>._Imaginary.GetPublicMethod();
            }// (IMAG(x))
            /// <summary>
            /// y=ABS(x)
            /// </summary>
            public static MethodInfo Magnitude<T>()
            {
                return OperationInfo.Func<T>._Magnitude.GetPublicMethod();
            }// (ABS(x))
            /// <summary>
            /// y=PHASE(x)
            /// </summary>
            public static MethodInfo Phase<T>()
            {
                return OperationInfo.Func<T>._Phase.GetPublicMethod();
            }// (PHASE(x))
            /// <summary>
            /// y=CONJUGATE(x)
            /// </summary>
            public static MethodInfo Conjugate<T>()
            {
                return OperationInfo.Func<T>._Conjugate.GetPublicMethod();
            }// (CONJUGATE(x))
            /// <summary>
            /// x+y
            /// </summary>
            public static MethodInfo Add<T>()
            {
                // Add and the other arithmetic and bitwise binaries are info-backed and give a
                // null MethodInfo when T has no info.
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Add.GetPublicMethod(), (MethodInfo)null);
            }// (x+y)
            /// <summary>
            /// x-y
            /// </summary>
            public static MethodInfo Subtract<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Subtract.GetPublicMethod(), (MethodInfo)null);
            }// (x-y)
            /// <summary>
            /// x*y
            /// </summary>
            public static MethodInfo Multiply<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Multiply.GetPublicMethod(), (MethodInfo)null);
            }// (x*y)
            /// <summary>
            /// x/y
            /// </summary>
            public static MethodInfo Divide<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Divide.GetPublicMethod(), (MethodInfo)null);
            }// (x/y)
            /// <summary>
            /// x%y
            /// </summary>
            public static MethodInfo Modulo<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Modulo.GetPublicMethod(), (MethodInfo)null);
            }// (x%y)
            /// <summary>
            /// x^y
            /// </summary>
            public static MethodInfo Power<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Power.GetPublicMethod(), (MethodInfo)null);
            }// (x^y)
            /// <summary>
            /// xのyの対数
            /// </summary>
            public static MethodInfo Log<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Log.GetPublicMethod(), (MethodInfo)null);
            }// (xのyの対数)
            /// <summary>
            /// x&amp;y
            /// </summary>
            public static MethodInfo And<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.And.GetPublicMethod(), (MethodInfo)null);
            }// (x&y)
            /// <summary>
            /// x|y
            /// </summary>
            public static MethodInfo Or<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Or.GetPublicMethod(), (MethodInfo)null);
            }// (x|y)
            /// <summary>
            /// x^|y
            /// </summary>
            public static MethodInfo ExclusiveOr<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.ExclusiveOr.GetPublicMethod(), (MethodInfo)null);
            }// (x^|y)
            /// <summary>
            /// x(if x!=null)else y
            /// </summary>
            public static MethodInfo Coalesce<T>()
            {
                // Coalesce and the six comparisons below come from cached fields, while AndAlso,
                // OrElse, the shifts and Pow return to the info-backed form.
                return OperationInfo.Func<T>._Coalesce.GetPublicMethod();
            }// (x(if x!=null)else y)
            /// <summary>
            /// x==y
            /// </summary>
            public static MethodInfo Equal<T>()
            {
                return OperationInfo.Func<T>._Equal.GetPublicMethod();
            }// (x==y)
            /// <summary>
            /// x!=y
            /// </summary>
            public static MethodInfo NotEqual<T>()
            {
                return OperationInfo.Func<T>._NotEqual.GetPublicMethod();
            }// (x!=y)
            /// <summary>
            /// x&gt;=y
            /// </summary>
            public static MethodInfo GreaterThanOrEqual<T>()
            {
                return OperationInfo.Func<T>._GreaterThanOrEqual.GetPublicMethod();
            }// (x&gt;=y)
            /// <summary>
            /// x&gt;y
            /// </summary>
            public static MethodInfo GreaterThan<T>()
            {
                return OperationInfo.Func<T>._GreaterThan.GetPublicMethod();
            }// (x&gt;y)
            /// <summary>
            /// x&lt;y
            /// </summary>
            public static MethodInfo LessThan<T>()
            {
                return OperationInfo.Func<T>._LessThan.GetPublicMethod();
            }// (x&lt;y)
            /// <summary>
            /// x&lt;=y
            /// </summary>
            public static MethodInfo LessThanOrEqual<T>()
            {
                return OperationInfo.Func<T>._LessThanOrEqual.GetPublicMethod();
            }// (x&lt;=y)
            /// <summary>
            /// x&amp;&amp;y
            /// </summary>
            public static MethodInfo AndAlso<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.AndAlso.GetPublicMethod(), (MethodInfo)null);
            }// (x&amp;&amp;y)
            /// <summary>
            /// x||y
            /// </summary>
            public static MethodInfo OrElse<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.OrElse.GetPublicMethod(), (MethodInfo)null);
            }// (x||y)
            /// <summary>
            /// x&lt;&lt;y
            /// </summary>
            public static MethodInfo LeftShift<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.LeftShift.GetPublicMethod(), (MethodInfo)null);
            }// (x&lt;&lt;y)
            /// <summary>
            /// x&gt;&gt;y
            /// </summary>
            public static MethodInfo RightShift<T>()
            {
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.RightShift.GetPublicMethod(), (MethodInfo)null);
            }// (x&gt;&gt;y)
            /// <summary>
            /// x^y
            /// </summary>
            public static MethodInfo Pow<T>()
            {
                // Pow's delegate takes an int exponent, so its MethodInfo has an int second
                // parameter, unlike Power's.
                return TypeInference.Cash<OperationInfo<T>>(OperationInfo<T>.Info).IfNotNull(info => info.Pow.GetPublicMethod(), (MethodInfo)null);
            }// (x^y) // ^ y を xのy乗にする
            #endregion

            #region ToXxx

            /// <summary>
            /// null参照可能型はnull、数値型は原則的に0、文字列はString.Emptyを返します。
            /// </summary>
            public static MethodInfo ToDefault(Type type)
            {
                // The Type overloads hand the matching generic overload and the given type to
                // ModuleInfo.InvokeStaticMethod; there is no public-type check like the one in
                // Info(Type), and the generic member decides whether null comes back.
                return ModuleInfo.InvokeStaticMethod(() => ToDefault<object>(), type);
            }// (0)
            /// <summary>
            /// y=0
            /// </summary>
            public static MethodInfo ToZero(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => ToZero<object>(), type);
            }// (0)
            /// <summary>
            /// y=1
            /// </summary>
            public static MethodInfo ToOne(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => ToOne<object>(), type);
            }// (1)
            /// <summary>
            /// y=+x
            /// </summary>
            public static MethodInfo UnaryPlus(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => UnaryPlus<object>(), type);
            }// (+x)
            /// <summary>
            /// y=-x
            /// </summary>
            public static MethodInfo Negate(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Negate<object>(), type);
            }// (-x)
            /// <summary>
            /// y=!x
            /// </summary>
            public static MethodInfo Not(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Not<object>(), type);
            }// (!x)
            /// <summary>
            /// y=~x
            /// </summary>
            public static MethodInfo OnesComplement(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => OnesComplement<object>(), type);
            }// (~x)
            /// <summary>
            /// y=1/x
            /// </summary>
            public static MethodInfo Reciprocal(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Reciprocal<object>(), type);
            }// (1/x)
            /// <summary>
            /// y=|x|
            /// </summary>
            public static MethodInfo Abs(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Abs<object>(), type);
            }// (|x|)
            /// <summary>
            /// y=x^2
            /// </summary>
            public static MethodInfo Square(Type type)
            {
                // Square(Type) reaches the cached-field version, so whether it needs an info is
                // decided by Square<T>, not here.
                return ModuleInfo.InvokeStaticMethod(() => Square<object>(), type);
            }// (x^2)
            /// <summary>
            /// y=√x
            /// </summary>
            public static MethodInfo Sqrt(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Sqrt<object>(), type);
            }// (√x)
            /// <summary>
            /// y=e^x
            /// </summary>
            public static MethodInfo Exp(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Exp<object>(), type);
            }// (e^x)
            /// <summary>
            /// y=lnx
            /// </summary>
            public static MethodInfo Ln(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Ln<object>(), type);
            }// (lnx)
            /// <summary>
            /// y=x+1
            /// </summary>
            public static MethodInfo Increment(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Increment<object>(), type);
            }// (x+1)
            /// <summary>
            /// y=x-1
            /// </summary>
            public static MethodInfo Decrement(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Decrement<object>(), type);
            }// (x-1)
            /// <summary>
            /// エラー値は0、それ以外の値はxを返します。
            /// </summary>
            public static MethodInfo ErrorToZero(Type type)
            {
                // Reaches the generic ErrorToZero, which reads the cached Func<T> field for the
                // given type.
                return ModuleInfo.InvokeStaticMethod(() => ErrorToZero<object>(), type);
            }// (errortozero)
            /// <summary>
            /// y=sinx
            /// </summary>
            public static MethodInfo Sin(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Sin<object>(), type);
            }// (sinx)
            /// <summary>
            /// y=cosx
            /// </summary>
            public static MethodInfo Cos(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Cos<object>(), type);
            }// (cosx)
            /// <summary>
            /// y=tanx
            /// </summary>
            public static MethodInfo Tan(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Tan<object>(), type);
            }// (tanx)
            /// <summary>
            /// y=sin^-1 x
            /// </summary>
            public static MethodInfo Asin(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Asin<object>(), type);
            }// (sin^-1 x)
            /// <summary>
            /// y=cos^-1 x
            /// </summary>
            public static MethodInfo Acos(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Acos<object>(), type);
            }// (cos^-1 x)
            /// <summary>
            /// y=tan^-1 x
            /// </summary>
            public static MethodInfo Atan(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Atan<object>(), type);
            }// (tan^-1 x)
            /// <summary>
            /// y=sinhx
            /// </summary>
            public static MethodInfo Sinh(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Sinh<object>(), type);
            }// (sinhx)
            /// <summary>
            /// y=coshx
            /// </summary>
            public static MethodInfo Cosh(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Cosh<object>(), type);
            }// (coshx)
            /// <summary>
            /// y=tanhx
            /// </summary>
            public static MethodInfo Tanh(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Tanh<object>(), type);
            }// (tanhx)
            /// <summary>
            /// y=REAL(x)
            /// </summary>
            public static MethodInfo Real(Type type)
            {
                // Real(Type) through Conjugate(Type) route to generic members that read cached
                // Func<T> fields.
                return ModuleInfo.InvokeStaticMethod(() => Real<object>(), type);
            }// (REAL(x))
            /// <summary>
            /// y=IMAG(x)
            /// </summary>
            public static MethodInfo Imaginary(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Imaginary<object>(), type);
            }// (IMAG(x))
            /// <summary>
            /// y=ABS(x)
            /// </summary>
            public static MethodInfo Magnitude(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Magnitude<object>(), type);
            }// (ABS(x))
            /// <summary>
            /// y=PHASE(x)
            /// </summary>
            public static MethodInfo Phase(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Phase<object>(), type);
            }// (PHASE(x))
            /// <summary>
            /// y=CONJUGATE(x)
            /// </summary>
            public static MethodInfo Conjugate(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Conjugate<object>(), type);
            }// (CONJUGATE(x))

            /// <summary>
            /// x+y
            /// </summary>
            public static MethodInfo Add(Type type)
            {
                // Add(Type) reaches the info-backed generic Add, so a type without info yields a
                // null MethodInfo.
                return ModuleInfo.InvokeStaticMethod(() => Add<object>(), type);
            }// (x+y)
            /// <summary>
            /// x-y
            /// </summary>
            public static MethodInfo Subtract(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Subtract<object>(), type);
            }// (x-y)
            /// <summary>
            /// x*y
            /// </summary>
            public static MethodInfo Multiply(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Multiply<object>(), type);
            }// (x*y)
            /// <summary>
            /// x/y
            /// </summary>
            public static MethodInfo Divide(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Divide<object>(), type);
            }// (x/y)
            /// <summary>
            /// x%y
            /// </summary>
            public static MethodInfo Modulo(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Modulo<object>(), type);
            }// (x%y)
            /// <summary>
            /// x^y
            /// </summary>
            public static MethodInfo Power(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Power<object>(), type);
            }// (x^y)
            /// <summary>
            /// xのyの対数
            /// </summary>
            public static MethodInfo Log(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Log<object>(), type);
            }// (xのyの対数)
            /// <summary>
            /// x&amp;y
            /// </summary>
            public static MethodInfo And(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => And<object>(), type);
            }// (x&y)
            /// <summary>
            /// x|y
            /// </summary>
            public static MethodInfo Or(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Or<object>(), type);
            }// (x|y)
            /// <summary>
            /// x^|y
            /// </summary>
            public static MethodInfo ExclusiveOr(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => ExclusiveOr<object>(), type);
            }// (x^|y)
            /// <summary>
            /// x(if x!=null)else y
            /// </summary>
            public static MethodInfo Coalesce(Type type)
            {
                // Coalesce(Type) goes to the cached-field version, as do the comparison overloads
                // that follow.
                return ModuleInfo.InvokeStaticMethod(() => Coalesce<object>(), type);
            }// (x(if x!=null)else y)
            /// <summary>
            /// x==y
            /// </summary>
            public static MethodInfo Equal(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => Equal<object>(), type);
            }// (x==y)
            /// <summary>
            /// x!=y
            /// </summary>
            public static MethodInfo NotEqual(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => NotEqual<object>(), type);
            }// (x!=y)
            /// <summary>
            /// x&gt;=y
            /// </summary>
            public static MethodInfo GreaterThanOrEqual(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => GreaterThanOrEqual<object>(), type);
            }// (x&gt;=y)
            /// <summary>
            /// x&gt;y
            /// </summary>
            public static MethodInfo GreaterThan(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => GreaterThan<object>(), type);
            }// (x&gt;y)
            /// <summary>
            /// x&lt;y
            /// </summary>
            public static MethodInfo LessThan(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => LessThan<object>(), type);
            }// (x&lt;y)
            /// <summary>
            /// x&lt;=y
            /// </summary>
            public static MethodInfo LessThanOrEqual(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => LessThanOrEqual<object>(), type);
            }// (x&lt;=y)
            /// <summary>
            /// x&amp;&amp;y
            /// </summary>
            public static MethodInfo AndAlso(Type type)
            {
                // AndAlso(Type) and OrElse(Type) end in the info-backed generic members.
                return ModuleInfo.InvokeStaticMethod(() => AndAlso<object>(), type);
            }// (x&amp;&amp;y)
            /// <summary>
            /// x||y
            /// </summary>
            public static MethodInfo OrElse(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => OrElse<object>(), type);
            }// (x||y)
            /// <summary>
            /// x&lt;&lt;y
            /// </summary>
            public static MethodInfo LeftShift(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => LeftShift<object>(), type);
            }// (x&lt;&lt;y)
            /// <summary>
            /// x&gt;&gt;y
            /// </summary>
            public static MethodInfo RightShift(Type type)
            {
                return ModuleInfo.InvokeStaticMethod(() => RightShift<object>(), type);
            }// (x&gt;&gt;y)
            /// <summary>
            /// x^y
            /// </summary>
            public static MethodInfo Pow(Type type)
            {
                // Reaches the info-backed Pow<T>, the int-exponent variant.
                return ModuleInfo.InvokeStaticMethod(() => Pow<object>(), type);
            }// (x^y) // ^ y を xのy乗にする
            #endregion

        }

        #endregion

        #region ExceptTypeCollection
        /// <summary>
        /// 名前から演算の列挙メンバを取得できるコレクションを返します。
        /// </summary>
        public static IEnumerable<KeyValuePair<string, FundamentalFunction>> FundamentalFunctionList
        {
            get
            {
                // Works from names first so that each entry can carry the enum member's name
                // alongside its value.
                var type = typeof(FundamentalFunction);
                // Each name from GetEnumNames is parsed back by Enum.Parse and paired with it
                // through ZipValue, then entries whose value equals Undefined are dropped. If two
                // names share a value both pairs appear, and any name aliasing Undefined is
                // filtered out along with it.
                var list = type.GetEnumNames().ZipValue(name => (FundamentalFunction)Enum.Parse(type, name)).Where(pair => pair.Value != FundamentalFunction.Undefined);
                // The Where filter is deferred, so it is applied again each time the returned
                // sequence is enumerated.
                return list;
            }
        }

        /// <summary>
        /// 演算の単項演算列挙メンバのコレクションを返します。
        /// </summary>
        public static IEnumerable<FundamentalUnaryFunctions> FundamentalUnaryFunctionsList
        {
            get
            {
                // GetEnumValues yields each defined value, cast to FundamentalUnaryFunctions, and
                // Except removes Invalid; unlike FundamentalFunctionList, no names are carried.
                var list = typeof(FundamentalUnaryFunctions).GetEnumValues().Cast<FundamentalUnaryFunctions>().Except(FundamentalUnaryFunctions.Invalid);
                return list;
            }
        }
        #endregion
    }
}
