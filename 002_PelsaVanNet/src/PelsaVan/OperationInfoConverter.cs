/*
 * Extension and helper methods that connect the per-type arithmetic tables in OperationInfo<T> to
 * callers. Text parsing, formatting and fixed-width padding go through OperationInfo<T>.Info,
 * falling back to defaults or the caller's error value when a type has no entry.
 * FundamentalFunction codes are mapped to typed delegates, classified by arity, paired with their
 * inverses, and combined from a flag set into composed unary chains. It also memoizes functions,
 * builds accessor delegates for pairs and tuples, combines predicates while treating null as
 * absent, and converts decimals and time spans.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PelsaVan.Text;
using PelsaVan.Numerics;
using System.Collections;

namespace PelsaVan
{
    public static class OperationInfoConverter
    {
        /// <summary>
        /// Hidden from IntelliSense; simply forwards to Object.Equals, so calls through this static
        /// class keep the base semantics.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)//ない方がいいが、基本との互換性チェック用
        {
            return Object.Equals(objA, objB);
        }
        /// <summary>
        /// Forwards to Object.ReferenceEquals and is hidden from IntelliSense in the same way as
        /// Equals above.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ReferenceEquals(object objA, object objB)
        {
            return Object.ReferenceEquals(objA, objB);
        }

        #region  cash / getters for object in collection
        /// <summary>
        /// Wraps func so each distinct argument is computed once; the dictionary is captured by the
        /// returned closure, so every call on that wrapper shares one cache for its lifetime and
        /// the cache is never cleared.
        /// </summary>
        public static Func<TArg, TResult> CashFirst<TArg, TResult>(this Func<TArg, TResult> func, IEqualityComparer<TArg> comparer = null)
        {
            // Rejects a null func here, at wrap time, rather than at the first cached call.
            Checker.NotNull(func);
            // The comparer, when given, decides which arguments count as the same key and
            // therefore share one cached result.
            var cash = TypeInference<TResult>.Factory.Dictionary<TArg>(comparer);
            var newfunc = TypeInference<TArg>.Func<TResult>(arg =>
            {
                // A first call for an argument runs func and stores its result; later equal
                // arguments read the stored value without calling func again.
                if (!cash.ContainsKey(arg)) cash[arg] = func(arg);
                return cash[arg];
            });
            return newfunc;
        }

        //含む時、getterとして
        public static TKey KeyGetter<TKey, TValue>(KeyValuePair<TKey, TValue> item)
        {
            return item.Key;
        }
        public static TValue ValueGetter<TKey, TValue>(KeyValuePair<TKey, TValue> item)
        {
            return item.Value;
        }
        public static TSource ElementGetter<TSource>(Indexed<TSource> item)
        {
            return item.Element;
        }
        public static int IndexGetter<TSource>(Indexed<TSource> item)
        {
            return item.Index;
        }

        /// <summary>
        /// Each tuple getter below returns default of the item type for a null tuple instead of
        /// throwing, so a getter can be passed as a selector over sequences that may contain nulls.
        /// </summary>
        public static T1 Item1Getter<T1, T2>(Tuple<T1, T2> item)
        {
            if (item == null) return default(T1);
            return item.Item1;
        }
        public static T2 Item2Getter<T1, T2>(Tuple<T1, T2> item)
        {
            if (item == null) return default(T2);
            return item.Item2;
        }
        public static T1 Item1Getter<T1, T2, T3>(Tuple<T1, T2, T3> item)
        {
            if (item == null) return default(T1);
            return item.Item1;
        }
        public static T2 Item2Getter<T1, T2, T3>(Tuple<T1, T2, T3> item)
        {
            if (item == null) return default(T2);
            return item.Item2;
        }
        public static T3 Item3Getter<T1, T2, T3>(Tuple<T1, T2, T3> item)
        {
            if (item == null) return default(T3);
            return item.Item3;
        }
        public static T1 Item1Getter<T1, T2, T3, T4>(Tuple<T1, T2, T3, T4> item)
        {
            if (item == null) return default(T1);
            return item.Item1;
        }
        public static T2 Item2Getter<T1, T2, T3, T4>(Tuple<T1, T2, T3, T4> item)
        {
            if (item == null) return default(T2);
            return item.Item2;
        }
        public static T3 Item3Getter<T1, T2, T3, T4>(Tuple<T1, T2, T3, T4> item)
        {
            if (item == null) return default(T3);
            return item.Item3;
        }
        public static T4 Item4Getter<T1, T2, T3, T4>(Tuple<T1, T2, T3, T4> item)
        {
            if (item == null) return default(T4);
            return item.Item4;
        }
        #endregion

        #region text/value convert
        /// <summary>
        /// Parses only to learn whether it succeeds; the parsed value is discarded.
        /// </summary>
        public static bool IsParsable<T>(this string text)
        {
            T result;
            return text.TryParse(out result);
        }

        /// <summary>
        /// Returns false with default(T) when T has no OperationInfo entry; otherwise it parses
        /// with that type's InputFormat.
        /// </summary>
        public static bool TryParse<T>(this string text, out T result)
        {
            var info = OperationInfo<T>.Info;
            if (info == null)
            {
                result = default(T);
                return false;
            }
            return info.TryParse(text, info.InputFormat, out result);
        }
        /// <summary>
        /// Unlike the overload below, this looks the type up through OperationInfo.Info&lt;T&gt;()
        /// and has no error value; a null format is passed straight on to ToValue.
        /// </summary>
        public static T To<T>(this string text, NumberFormat format = null)
        {
            return OperationInfo.Info<T>().ToValue(text, format);
        }
        /// <summary>
        /// When T has no OperationInfo entry the supplied errorValue is returned without parsing,
        /// and it is also handed to ToValue for the parse-failure case.
        /// </summary>
        public static T To<T>(this string text, T errorValue, NumberFormat format = null)
        {
            var info = OperationInfo<T>.Info;
            if (info == null) return errorValue;
            return info.ToValue(text, errorValue, format);
        }
        //Return : String / Null といずれか返す。
        public static string ToStringOrNull<T>(this T value, string @null = null)
        {
            var info = OperationInfo<T>.Info;
            if (info == null) return @null;
            if (!info.IsValid(value)) return @null;
            return info.ToString(value, info.OutputFormat) ?? @null;
        }
        /// <summary>
        /// With an OperationInfo entry the formatter does the work; without one, the value's own
        /// ToString is padded or cut to format.Length.
        /// </summary>
        public static string ToString<T>(this T value, NumberFormat format)
        {
            OperationInfo<T> info = OperationInfo<T>.Info;
            if (info == null)
            {
                // Only the fallback path requires format, because it reads Length, Style and the
                // NaN symbol from it.
                Checker.ArgumentNotNull(format);
                // A null value is shown as the format's NaN symbol, then fitted to the width with
                // the alignment taken from the format style.
                return (value == null ? format.Format.NaNSymbol : value.ToString()).ToString(format.Length, format.Style.Alignment());
            }
            else
            {
                return info.ToString(value, format);
            }
        }
        /// <summary>
        /// Fits text to exactly length display columns by padding with spaces or cutting. A length
        /// of 0 yields an empty string and a negative length returns the text unchanged. Display
        /// width comes from GetWidth, which can differ from the character count, so text holding
        /// wider characters is trimmed one step at a time until the widths agree.
        /// </summary>
        public static string ToString(this string value, int length, TextAlignment align = TextAlignment.Right, string invalidChar = "*")
        {
            if (length == 0) return "";
            else if (length < 0) return value;

            // Negative gap means the text is wider than the field, positive means it is narrower.
            var gap = length - value.GetWidth();
            if (gap < 0)
            {//エレメントが長いのパディング
                // Entered when display width differs from character count; a column cut cannot be
                // mapped directly to a character cut, so characters are removed and the method
                // recurses.
                if (gap != length - value.Length)
                {
                    // Estimates how many characters to drop by subtracting each character's
                    // average extra width. Example: four characters of width 8 into 5 columns
                    // gives gap -3 and 3 - (4*3/4) = 0, clamped to 1; the recursion then sees
                    // width 6 (cut 1 again), then width 4, and pads one space.
                    int cutCharCount = -gap - (value.GetWidth() - value.Length) * -gap / value.Length;
                    // At least one character is always removed, so each recursive call shortens
                    // the text and the recursion terminates.
                    cutCharCount = (cutCharCount > 0 ? cutCharCount : 1);
                    // Never removes more characters than exist, so Substring stays in range.
                    cutCharCount = (cutCharCount < value.Length ? cutCharCount : value.Length);
                    // For Left, characters are dropped from the end so the start of the text stays
                    // visible; for any other alignment they are dropped from the start.
                    var overWidthAlign = align.HorizontalOverWidth();
                    if (overWidthAlign == TextAlignment.Left)
                    {
                        value = value.Substring(0, value.Length - cutCharCount);
                    }
                    else
                    {
                        value = value.Substring(cutCharCount);
                    }
                    return value.ToString(length, align, invalidChar);// 再処理
                }
                //文字数制限で切る。A
                switch (align.HorizontalOverWidth())
                {
                    // Dock alignment does not show a cut value at all; it fills the whole field
                    // with a single one-column marker character, replacing a null or wider marker
                    // with "*".
                    case TextAlignment.HorizontalDock:
                        if (invalidChar == null || invalidChar.GetWidth() != 1) invalidChar = "*";
                        value = invalidChar[0].Repeat(length);
                        break;
                    // Keeps the first length characters.
                    case TextAlignment.Left:
                        value = value.Substring(0, length);
                        break;
                    // Keeps the last length characters; -gap is exactly the count of excess
                    // characters at the front.
                    case TextAlignment.Right:
                        value = value.Substring(-gap);
                        break;
                    // Centred cut drops the odd extra character from the end. Example: "abcdefg"
                    // into 4 columns gives gap -3, head 1, result "bcde".
                    default:
                        int head = -gap / 2;
                        value = value.Substring(head, length);
                        break;
                }
            }
            else if (gap > 0)
            {//エレメントが短いのパディング
                // Padding uses Horizontal rather than HorizontalOverWidth, so the alignment for
                // short text can differ from the one for long text.
                switch (align.Horizontal())
                {
                    case TextAlignment.Left:
                        value += ' '.Repeat(gap);
                        break;
                    case TextAlignment.Right:
                        value = ' '.Repeat(gap) + value;
                        break;
                    // Centred padding puts the smaller half on the left. Example: gap 5 gives 2
                    // spaces before and 3 after.
                    default:
                        int head = gap / 2;
                        value = ' '.Repeat(head) + value + ' '.Repeat(gap - head);
                        break;
                }
            }
            return value;
        }
        #endregion

        #region delegates for operation
        /// <summary>
        /// Returns the delegate for a function code, trying unary, binary, binary-boolean, then
        /// binary-integer shapes in that order; the caller must cast to the expected Func type.
        /// Null comes back when T has no OperationInfo entry or no shape knows the code.
        /// </summary>
        public static Delegate ToDelegate<T>(this FundamentalFunction type)
        {
            OperationInfo<T> info = OperationInfo<T>.Info;
            if (info == null) return null;

            Delegate valueFunc = null;

            // Default is special-cased to a parameterless function returning the type's invalid
            // constant, so it never reaches the unary Default mapping below.
            if (type == FundamentalFunction.Default) valueFunc = TypeInference.Func<T>((() => info.ConstInvalid()));
            Delegate func = valueFunc ?? type.ToUnaryDelegate<T>();
            if (func == null) func = type.ToBinaryDelegate<T>();
            if (func == null) func = type.ToBinaryBooleanDelegate<T>();
            if (func == null) func = type.ToBinaryIntegerDelegate<T>();
            return func;
        }
        /// <summary>
        /// Maps a code to its one-argument function from OperationInfo&lt;T&gt;; entries taken from
        /// the info object may themselves be null if that type does not supply the operation.
        /// </summary>
        public static Func<T, T> ToUnaryDelegate<T>(this FundamentalFunction type)
        {
            OperationInfo<T> info = OperationInfo<T>.Info;
            if (info == null) return null;
            switch (type)
            {
                // Default, Zero, One and the other OperationInfo.Func<T> entries are shared static
                // functions rather than members of the per-type info object.
                case FundamentalFunction.Default: return OperationInfo.Func<T>._Default;
                case FundamentalFunction.Zero: return OperationInfo.Func<T>._Zero;
                case FundamentalFunction.One: return OperationInfo.Func<T>._One;
                case FundamentalFunction.UnaryPlus: return info.UnaryPlus;
                case FundamentalFunction.Negate: return info.Negate;
                case FundamentalFunction.Not: return info.Not;
                case FundamentalFunction.Reciprocal: return info.Reciprocal;
                case FundamentalFunction.OnesComplement: return info.OnesComplement;
                case FundamentalFunction.Abs: return info.Abs;
                case FundamentalFunction.Square: return OperationInfo.Func<T>._Square;
                case FundamentalFunction.Sqrt: return info.Sqrt;
                case FundamentalFunction.Exp: return info.Exp;
                case FundamentalFunction.Ln: return info.Ln;
                case FundamentalFunction.Increment: return info.Increment;
                case FundamentalFunction.Decrement: return info.Decrement;
                case FundamentalFunction.ErrorToZero: return OperationInfo.Func<T>._ErrorToZero;
                case FundamentalFunction.Sin: return info.Sin;
                case FundamentalFunction.Cos: return info.Cos;
                case FundamentalFunction.Tan: return info.Tan;
                case FundamentalFunction.Asin: return info.Asin;
                case FundamentalFunction.Acos: return info.Acos;
                case FundamentalFunction.Atan: return info.Atan;
                case FundamentalFunction.Sinh: return info.Sinh;
                case FundamentalFunction.Cosh: return info.Cosh;
                case FundamentalFunction.Tanh: return info.Tanh;
                case FundamentalFunction.Real: return OperationInfo.Func<T>._Real;
                case FundamentalFunction.Imaginary: return OperationInfo.Func<T>._Imaginary;
                case FundamentalFunction.Magnitude: return OperationInfo.Func<T>._Magnitude;
                case FundamentalFunction.Phase: return OperationInfo.Func<T>._Phase;
                case FundamentalFunction.Conjugate: return OperationInfo.Func<T>._Conjugate;
                default: return null;
            }
        }
        /// <summary>
        /// Maps a code to a two-argument function returning T; codes of other shapes give null,
        /// which lets ToDelegate fall through to the next shape.
        /// </summary>
        public static Func<T, T, T> ToBinaryDelegate<T>(this FundamentalFunction type)
        {
            OperationInfo<T> info = OperationInfo<T>.Info;
            if (info == null) return null;
            switch (type)
            {
                case FundamentalFunction.Add: return info.Add;
                case FundamentalFunction.Subtract: return info.Subtract;
                case FundamentalFunction.Multiply: return info.Multiply;
                case FundamentalFunction.Divide: return info.Divide;
                case FundamentalFunction.Modulo: return info.Modulo;
                case FundamentalFunction.Power: return info.Power;
                case FundamentalFunction.Log: return info.Log;
                case FundamentalFunction.And: return info.And;
                case FundamentalFunction.Or: return info.Or;
                case FundamentalFunction.ExclusiveOr: return info.ExclusiveOr;
                case FundamentalFunction.Coalesce: return OperationInfo.Func<T>._Coalesce;
                default: return null;
            }
        }
        /// <summary>
        /// Comparison and short-circuit logic codes map here; their functions take two T values and
        /// return bool.
        /// </summary>
        public static Func<T, T, bool> ToBinaryBooleanDelegate<T>(this FundamentalFunction type)
        {
            OperationInfo<T> info = OperationInfo<T>.Info;
            if (info == null) return null;
            switch (type)
            {
                case FundamentalFunction.Equal: return OperationInfo.Func<T>._Equal;
                case FundamentalFunction.NotEqual: return OperationInfo.Func<T>._NotEqual;
                case FundamentalFunction.GreaterThanOrEqual: return OperationInfo.Func<T>._GreaterThanOrEqual;
                case FundamentalFunction.GreaterThan: return OperationInfo.Func<T>._GreaterThan;
                case FundamentalFunction.LessThan: return OperationInfo.Func<T>._LessThan;
                case FundamentalFunction.LessThanOrEqual: return OperationInfo.Func<T>._LessThanOrEqual;
                case FundamentalFunction.AndAlso: return info.AndAlso;
                case FundamentalFunction.OrElse: return info.OrElse;
                default: return null;
            }
        }
        /// <summary>
        /// Shift and integer-power codes take an int as their second argument.
        /// </summary>
        public static Func<T, int, T> ToBinaryIntegerDelegate<T>(this FundamentalFunction type)
        {
            OperationInfo<T> info = OperationInfo<T>.Info;
            if (info == null) return null;
            switch (type)
            {
                case FundamentalFunction.LeftShift: return info.LeftShift;
                case FundamentalFunction.RightShift: return info.RightShift;
                case FundamentalFunction.Pow: return info.Pow;
                default: return null;
            }
        }
        #endregion

        #region unarys combinations operation
        /// <summary>
        /// Builds one function applying every flagged unary in ascending numeric order of the
        /// flags: the lowest flag runs first and each later one is applied to the previous result.
        /// An empty flag set returns null.
        /// </summary>
        public static Func<T, T> ToDelegate<T>(this FundamentalUnaryFunctions unarys)
        {
            Func<T, T> composed = null;
            foreach (var addfunc in
                Enumerable2.Where(unarys.ToSingleFunctions().OrderBy(o => (int)o).Select(ToUnaryDelegate<T>)))
            {
                if (composed == null) composed = addfunc;
                else
                {
                    var base_func = composed;
                    // The previous chain is copied into a local so the lambda captures that chain,
                    // not the variable that is reassigned on the next pass.
                    composed = value => addfunc(base_func(value));
                }
            }
            return composed;
        }
        /// <summary>
        /// Undoes ToDelegate by applying the inverse of each flag in descending order. Example: for
        /// flags A below B, the forward chain computes B(A(x)) and this one computes
        /// inverse-A(inverse-B(x)).
        /// </summary>
        public static Func<T, T> ToInverseDelegate<T>(this FundamentalUnaryFunctions unarys)
        {
            Func<T, T> composed = null;
            foreach (var addfunc in
                Enumerable2.Where(unarys.ToSingleFunctions().OrderBy(o => -(int)o).Select(ToInverse).Select(ToUnaryDelegate<T>)))
            {
                if (composed == null) composed = addfunc;
                else
                {
                    var base_func = composed;
                    composed = value => addfunc(base_func(value));
                }
            }
            return composed;
        }
        #endregion
        #region FundamentalUnary is or is not
        /// <summary>
        /// True for codes ToUnaryDelegate maps from info or the complex-number helpers; Default,
        /// Zero and One are mapped there but are not reported as unary here.
        /// </summary>
        public static bool IsUnary(this FundamentalFunction type)
        {
            switch (type)
            {
                case FundamentalFunction.UnaryPlus: case FundamentalFunction.Negate: case FundamentalFunction.Not: case FundamentalFunction.OnesComplement: case FundamentalFunction.Reciprocal:
                case FundamentalFunction.Abs: case FundamentalFunction.Square: case FundamentalFunction.Sqrt: case FundamentalFunction.Exp: case FundamentalFunction.Ln:
                case FundamentalFunction.Increment: case FundamentalFunction.Decrement: case FundamentalFunction.ErrorToZero:
                case FundamentalFunction.Sin: case FundamentalFunction.Cos: case FundamentalFunction.Tan: case FundamentalFunction.Asin: case FundamentalFunction.Acos: case FundamentalFunction.Atan: case FundamentalFunction.Sinh: case FundamentalFunction.Cosh: case FundamentalFunction.Tanh:
                    return true;
                case FundamentalFunction.Real: case FundamentalFunction.Imaginary: case FundamentalFunction.Magnitude: case FundamentalFunction.Phase: case FundamentalFunction.Conjugate:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Matches exactly the codes handled by ToBinaryDelegate.
        /// </summary>
        public static bool IsBinary(this FundamentalFunction type)
        {
            switch (type)
            {
                case FundamentalFunction.Add: case FundamentalFunction.Subtract: case FundamentalFunction.Multiply: case FundamentalFunction.Divide: case FundamentalFunction.Modulo: case FundamentalFunction.Power: case FundamentalFunction.Log:
                case FundamentalFunction.And: case FundamentalFunction.Or: case FundamentalFunction.ExclusiveOr: case FundamentalFunction.Coalesce:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Matches exactly the codes handled by ToBinaryBooleanDelegate.
        /// </summary>
        public static bool IsBinaryBoolean(this FundamentalFunction type)
        {
            switch (type)
            {
                case FundamentalFunction.Equal: case FundamentalFunction.NotEqual: case FundamentalFunction.GreaterThanOrEqual: case FundamentalFunction.GreaterThan: case FundamentalFunction.LessThan: case FundamentalFunction.LessThanOrEqual: case FundamentalFunction.AndAlso: case FundamentalFunction.OrElse:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Matches exactly the codes handled by ToBinaryIntegerDelegate.
        /// </summary>
        public static bool IsBinaryInt(this FundamentalFunction type)
        {
            switch (type)
            {
                case FundamentalFunction.LeftShift: case FundamentalFunction.RightShift: case FundamentalFunction.Pow:
                    return true;
                default:
                    return false;
            }
        }
        #endregion assert FundamentalUnary
        #region conversion with FundamentalUnary enum
        /// <summary>
        /// Returns the code that undoes the given one. Self-inverse codes return themselves; codes
        /// that lose information (such as Abs or Real) return UnaryPlus, so their inversion leaves
        /// the value as is. Codes with no entry give Undefined.
        /// </summary>
        public static FundamentalFunction ToInverse(this FundamentalFunction type)
        {
            switch (type)
            {
                case FundamentalFunction.UnaryPlus: case FundamentalFunction.Negate: case FundamentalFunction.OnesComplement: case FundamentalFunction.Reciprocal: case FundamentalFunction.Conjugate: case FundamentalFunction.ExclusiveOr:
                    return type;
                case FundamentalFunction.Abs: case FundamentalFunction.ErrorToZero: case FundamentalFunction.Real: case FundamentalFunction.Imaginary: case FundamentalFunction.Magnitude:
                    return FundamentalFunction.UnaryPlus;
                case FundamentalFunction.Square:
                    return FundamentalFunction.Sqrt;
                case FundamentalFunction.Sqrt:
                    return FundamentalFunction.Square;
                case FundamentalFunction.Sin:
                    return FundamentalFunction.Asin;
                case FundamentalFunction.Asin:
                    return FundamentalFunction.Sin;
                case FundamentalFunction.Cos:
                    return FundamentalFunction.Acos;
                case FundamentalFunction.Acos:
                    return FundamentalFunction.Cos;
                case FundamentalFunction.Tan:
                    return FundamentalFunction.Atan;
                case FundamentalFunction.Atan:
                    return FundamentalFunction.Tan;
                case FundamentalFunction.Exp:
                    return FundamentalFunction.Ln;
                case FundamentalFunction.Ln:
                    return FundamentalFunction.Exp;
                case FundamentalFunction.Increment:
                    return FundamentalFunction.Decrement;
                case FundamentalFunction.Decrement:
                    return FundamentalFunction.Increment;
                // Power and Pow both invert to Log, and Log inverts back to Power only, so the
                // pair is not symmetric for Pow.
                case FundamentalFunction.Power: case FundamentalFunction.Pow:
                    return FundamentalFunction.Log;
                case FundamentalFunction.Log:
                    return FundamentalFunction.Power;
                case FundamentalFunction.Add:
                    return FundamentalFunction.Subtract;
                case FundamentalFunction.Subtract:
                    return FundamentalFunction.Add;
                case FundamentalFunction.Multiply:
                    return FundamentalFunction.Divide;
                case FundamentalFunction.Divide:
                    return FundamentalFunction.Multiply;
                case FundamentalFunction.LeftShift:
                    return FundamentalFunction.RightShift;
                case FundamentalFunction.RightShift:
                    return FundamentalFunction.LeftShift;
                default: return FundamentalFunction.Undefined;
            }
        }
        /// <summary>
        /// A plain cast, relying on each unary code having the same numeric value as its flag in
        /// FundamentalUnaryFunctions.
        /// </summary>
        public static FundamentalUnaryFunctions ToUnarys(this FundamentalFunction type) { return (FundamentalUnaryFunctions)type; }

        /// <summary>
        /// Splits a flag set into single codes by testing every flag in
        /// FundamentalUnaryFunctionsList; bits not in that list are ignored, and results follow
        /// that list's order.
        /// </summary>
        public static IEnumerable<FundamentalFunction> ToSingleFunctions(this FundamentalUnaryFunctions unarys)
        {
            return
                from flag in OperationInfo.FundamentalUnaryFunctionsList
                where !((unarys & flag) == 0)
                select (FundamentalFunction)flag;
        }
        #endregion

        #region and&or for predicate, yarikann
        /// <summary>
        /// The predicate combinators treat null as "no condition": a null side is dropped, two
        /// nulls give null, and the right side is evaluated only when &amp;&amp; or || needs it.
        /// </summary>
        public static Predicate And(this Predicate x, Predicate y)
        {
            if (y == null) return x;
            if (x == null) return y;
            return () => x.Invoke() && y.Invoke();
        }
        public static Predicate<T> And<T>(this Predicate<T> x, Predicate y)
        {
            if (y == null) return x;
            // With x null, the result still takes a T argument but ignores it and evaluates y
            // alone.
            if (x == null) return _ => y.Invoke();
            return value => x.Invoke(value) && y.Invoke();
        }
        public static Predicate<T> And<T>(this Predicate<T> x, Predicate<T> y)
        {
            if (y == null) return x;
            if (x == null) return y;
            return value => x.Invoke(value) && y.Invoke(value);
        }
        /// <summary>
        /// Overloads with a shorter y pass it only the arguments it takes; the extra ones are
        /// ignored.
        /// </summary>
        public static Predicate<T1, T2> And<T1, T2>(this Predicate<T1, T2> x, Predicate y)
        {
            if (y == null) return x;
            if (x == null) return (v1, _) => y.Invoke();
            return (v1, v2) => x.Invoke(v1, v2) && y.Invoke();
        }
        public static Predicate<T1, T2> And<T1, T2>(this Predicate<T1, T2> x, Predicate<T1> y)
        {
            if (y == null) return x;
            if (x == null) return (v1, _) => y.Invoke(v1);
            return (v1, v2) => x.Invoke(v1, v2) && y.Invoke(v1);
        }
        public static Predicate<T1, T2> And<T1, T2>(this Predicate<T1, T2> x, Predicate<T1, T2> y)
        {
            if (y == null) return x;
            if (x == null) return y;
            return (v1, v2) => x.Invoke(v1, v2) && y.Invoke(v1, v2);
        }
        
        public static Predicate Or(this Predicate x, Predicate y)
        {
            if (y == null) return x;
            if (x == null) return y;
            return () => x.Invoke() || y.Invoke();
        }
        public static Predicate<T> Or<T>(this Predicate<T> x, Predicate y)
        {
            if (y == null) return x;
            if (x == null) return _ => y.Invoke();
            return value => x.Invoke(value) || y.Invoke();
        }
        public static Predicate<T> Or<T>(this Predicate<T> x, Predicate<T> y)
        {
            if (y == null) return x;
            if (x == null) return y;
            return value => x.Invoke(value) || y.Invoke(value);
        }
        public static Predicate<T1, T2> Or<T1, T2>(this Predicate<T1, T2> x, Predicate y)
        {
            if (y == null) return x;
            if (x == null) return (_, __) => y.Invoke();
            return (v1, v2) => x.Invoke(v1, v2) || y.Invoke();
        }
        public static Predicate<T1, T2> Or<T1, T2>(this Predicate<T1, T2> x, Predicate<T1> y)
        {
            if (y == null) return x;
            if (x == null) return (v1, __) => y.Invoke(v1);
            return (v1, v2) => x.Invoke(v1, v2) || y.Invoke(v1);
        }
        public static Predicate<T1, T2> Or<T1, T2>(this Predicate<T1, T2> x, Predicate<T1, T2> y)
        {
            if (y == null) return x;
            if (x == null) return y;
            return (v1, v2) => x.Invoke(v1, v2) || y.Invoke(v1, v2);
        }

        /// <summary>
        /// Negating a missing predicate stays missing rather than becoming "always true".
        /// </summary>
        public static Predicate Not(this Predicate p)
        {
            if (p == null) return null;
            return () => !p.Invoke();
        }
        public static Predicate<T> Not<T>(this Predicate<T> p)
        {
            if (p == null) return null;
            return (T value) => !p.Invoke(value);
        }
        public static Predicate<T1, T2> Not<T1, T2>(this Predicate<T1, T2> p)
        {
            if (p == null) return null;
            return  (v1, v2) => !p.Invoke(v1, v2);
        }
        #endregion

        #region  format convert
        /// <summary>
        /// decimal.ToInt32 truncates toward zero and throws OverflowException outside the int
        /// range; ToLong behaves the same for long.
        /// </summary>
        public static int ToInt(this decimal value)
        {
            return decimal.ToInt32(value);
        }
        public static long ToLong(this decimal value)
        {
            return decimal.ToInt64(value);
        }
        /// <summary>
        /// Float and double conversions round to the nearest representable value, so digits beyond
        /// their precision are lost.
        /// </summary>
        public static float ToFloat(this decimal value)
        {
            return decimal.ToSingle(value);
        }
        public static double ToDouble(this decimal value)
        {
            return decimal.ToDouble(value);
        }
        /// <summary>
        /// Formats a duration with DateTime format strings by adding it to tick zero; the extreme
        /// TimeSpan values give an empty string, and MinValue could not be negated below anyway.
        /// </summary>
        public static string ToStringAsDate(this TimeSpan time, string format)
        {
            if (time == TimeSpan.MinValue || time == TimeSpan.MaxValue) return "";
            string str = "";
            // A negative span is printed as "-" followed by its absolute value, because a DateTime
            // cannot lie before tick zero. Example: -90 seconds with "mm:ss" gives "-01:30".
            if (time.TotalSeconds < 0) { str = "-"; time = -time; }
            return str + new DateTime(0).Add(time).ToString(format);
        }
        #endregion

    }
}
