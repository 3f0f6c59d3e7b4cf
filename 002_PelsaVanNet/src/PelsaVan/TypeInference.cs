/*
 * Generic helpers whose type arguments the compiler infers from the arguments, so that lambdas,
 * arrays, expression trees, key/value pairs and factories can be typed without spelling out the
 * type. Cash wraps any value in a CashedItem struct, which offers null tests, type tests and
 * projections that can be chained. TypeSwitch turns a CashedItem into a TypeSwitcher, which runs
 * the first Case whose type matches and then ignores the rest. GetBase walks chains of wrapped
 * objects, either through IComposite<T>.Base or through a selector, and Limit, LimitMin and
 * LimitMax clamp comparable values. No state is shared apart from the static
 * TypeInference<T>.Factory, which Factory, CreateSet and CashedItem.Factory all return or use.
 */
using PelsaVan;
using PelsaVan.Arithmetic;
using PelsaVan.ComponentModel;
using PelsaVan.Linq.Expressions;
using PelsaVan.Numerics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using PelsaVan.Text;

namespace PelsaVan
{
    /// <summary>
    /// 调用泛型方法是，自动推断数据类型的扩展方法和静态方法库。
    /// </summary>
    public static partial class TypeInference
    {
        #region Equals

        /// <summary>
        /// Hides the inherited static Object.Equals from completion lists; it only forwards, so
        /// results are the same as Object.Equals.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new Boolean Equals(Object objA, Object objB)
        {
            return Object.Equals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new Boolean ReferenceEquals(Object objA, Object objB)
        {
            return Object.ReferenceEquals(objA, objB);
        }

        #endregion Equals

        #region TypesFor

        /// <summary>
        /// 缩小范围推断类型。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IEnumerable<Type> TypesFor<T>()
        {
            // Returns five collection types closed over the same T. The array is typed as
            // IEnumerable<Type>, so callers get no array-specific members.
            return Array(
                typeof(ObservableCollection<T>),
                typeof(ReadOnlyCollection<T>),
                typeof(ReadOnlyObservableCollection<T>),
                typeof(ReadOnlySubCollection<T>),
                typeof(ReadOnlyObservableSubCollection<T>)
                );
        }

        #endregion TypesFor

        #region ReturnType

        /// <summary>
        /// 可以使用 return 返回的扩展方法。
        /// </summary>
        public static T ReturnAs<T>(this T returnValue)
        {
            // Identity method: writing x.ReturnAs<IFoo>() fixes the static type of x without a
            // cast expression.
            return returnValue;
        }

        #endregion ReturnType

        #region Delegate

        #region Condition

        /// <summary>
        /// 条件判断的扩展方法。
        /// </summary>
        public static TResult Conditional<TResult>(this Boolean test, TResult @true, TResult @false)
        {
            // Unlike the ?: operator, both branch values are evaluated by the caller before this
            // runs, so side effects of both always happen.
            return test ? @true : @false;
        }

        public static Action Action(this Boolean test, Action @true, Action @false)
        {
            // Only selects a delegate; nothing is invoked here, and a null branch is returned as
            // null.
            return test ? @true : @false;
        }

        public static Func<TResult> Func<TResult>(this Boolean test, Func<TResult> @true, Func<TResult> @false)
        {
            return test ? @true : @false;
        }

        #endregion Condition

        #region Recursion

        /// <summary>
        /// 对自身递归执行的方法。
        /// </summary>
        /// <example>
        /// var f1 = Recursive&lt;Func&lt;int, string&gt;&gt; (rc =&gt; n =&gt; n &gt; 0 ? rc (n - 1) : "");
        /// var f2 = Recursive (rc =&gt; n =&gt; n &gt; 0 ? rc (n - 1) : "");
        /// var f3 = new Func&lt;int, string&gt; (x =&gt; "");
        /// </example>
        public static TFunc Recursive<TFunc>(Expression<Func<TFunc, Expression<TFunc>>> recursiveDefinition)
            where TFunc : class
        {
            // The definition gets the delegate itself as its parameter and returns the body as an
            // expression. The callable delegate is Item1 of the tuple built by
            // Expression2.RecursiveTuple.
            var func = Expression2.RecursiveTuple(recursiveDefinition, true).Item1;
            return func;
        }

        #endregion Recursion

        /// <summary>
        /// Identity overloads: Func(() =&gt; 1) gives a Func&lt;int&gt; where var cannot infer a
        /// lambda's type.
        /// </summary>
        public static Func<TResult> Func<TResult>(Func<TResult> func)
        {
            return func;
        }

        public static Func<T, TResult> Func<T, TResult>(Func<T, TResult> func)
        {
            return func;
        }

        public static Func<T1, T2, TResult> Func<T1, T2, TResult>(Func<T1, T2, TResult> func)
        {
            return func;
        }

        /// <summary>
        /// Recursive form where the argument and result share one type, such as a factorial over
        /// int.
        /// </summary>
        public static Func<T, T> Func<T>(Expression<Func<Func<T, T>, Expression<Func<T, T>>>> recursiveDefinition)
        {
            var func = Expression2.RecursiveTuple(recursiveDefinition, true).Item1;
            return func;
        }

        public static Func<T, TResult> Func<T, TResult>(Expression<Func<Func<T, TResult>, Expression<Func<T, TResult>>>> recursiveDefinition)
        {
            var func = Expression2.RecursiveTuple(recursiveDefinition, true).Item1;
            return func;
        }

        public static Action Action(Action action)
        {
            // A null action becomes an empty delegate, so the result can be invoked without a null
            // check; the Func overloads above return null unchanged.
            return action ?? delegate { };
        }

        public static Action<T> Action<T>(Action<T> action)
        {
            return action ?? delegate { };
        }

        public static Action<T1, T2> Action<T1, T2>(Action<T1, T2> action)
        {
            return action ?? delegate { };
        }

        /// <summary>
        /// Identity, used only so that a lambda is typed as Comparison&lt;T&gt;.
        /// </summary>
        public static Comparison<T> Comparison<T>(Comparison<T> comparison)
        {
            return comparison;
        }

        public static EqualityComparison<T> EqualityComparison<T>(EqualityComparison<T> comparison)
        {
            return comparison;
        }

        #endregion Delegate

        #region Expression

        public static Expression<Func<TResult>> Expression<TResult>(Expression<Func<TResult>> ex)
        {
            // The tree is rewritten by ReplaceConst first and then by ReplaceOperation, so the
            // returned tree may differ from the lambda as written.
            return ex
                .ReplaceConst()
                .ReplaceOperation();
        }

        public static Expression<Func<T, TResult>> Expression<T, TResult>(Expression<Func<T, TResult>> ex)
        {
            return ex
                .ReplaceConst()
                .ReplaceOperation();
        }

        public static Expression<Func<T1, T2, TResult>> Expression<T1, T2, TResult>(Expression<Func<T1, T2, TResult>> ex)
        {
            return ex
                .ReplaceConst()
                .ReplaceOperation();
        }

        public static Expression<Action> Expression(Expression<Action> ex)
        {
            // Action-shaped trees get only ReplaceConst; ReplaceOperation is not applied to them.
            return ex
                .ReplaceConst();
        }

        public static Expression<Action<T>> Expression<T>(Expression<Action<T>> ex)
        {
            return ex
                .ReplaceConst();
        }

        public static Expression<Action<T1, T2>> Expression<T1, T2>(Expression<Action<T1, T2>> ex)
        {
            return ex
                .ReplaceConst();
        }

        #endregion Expression

        #region Generic

        #region Array

        /// <summary>
        /// 推断类型参数的数组。
        /// </summary>
        public static T[] Array<T>(params T[] array)
        {
            // Array(1, 2, 3) gives an int[] of three items, and Array() gives an empty array. A
            // single T[] argument is passed through as the same array instance, not wrapped.
            return array;
        }

        #endregion Array

        #region Enumerable

        public static IEnumerable<TSource> Enumerate<TSource>(TSource first)
        {
            // Deferred iterator: nothing runs until the sequence is enumerated, and it yields
            // exactly one item.
            yield return first;
        }

        public static IEnumerable<T> ToEmpty<T>(this IEnumerable<T> arg)
        {
            // Reads only the static type of arg, never its contents, so arg may be null.
            return Enumerable.Empty<T>();
        }

        #endregion Enumerable

        #region SetNew

        /// <summary>
        /// 创建表达式树无法直接初始化参数的模式。
        /// </summary>
        /// <param name="arg">要初始化的变量</param>
        public static void SetNew<T>(out T arg)
            where T : new()
        {
            // default(T) is non-null only for non-nullable value types. So SetNew(out int x) gives
            // 0, while a reference type gets a fresh instance from its parameterless constructor,
            // for example an empty List<int>.
            if (default(T) != null)
                arg = default(T);
            else
                arg = new T();
        }

        #endregion SetNew

        #region GetBase

        /// <summary>
        /// 获取基础对象
        /// </summary>
        /// <param name="obj">对象</param>
        /// <param name="predicateGetIt">获取对象的条件</param>
        /// <returns>返回基础对象或者null</returns>
        public static T GetBase<T>(T obj, Predicate<T> predicateGetIt, Boolean deep = true)
            where T : class
        {
            // The predicate is checked first; a null obj gives null.
            Checker.ArgumentNotNull(predicateGetIt, 1, null);
            if (obj == null) return null;
            // Shallow mode returns the outermost matching object at once, without looking deeper.
            if (!deep && predicateGetIt(obj)) return obj;
            // Recurses through IComposite<T>.Base, and a non-null inner result wins. Otherwise obj
            // is returned only in deep mode and only if it matches. Trace for A.Base = B, B.Base =
            // C, with the predicate true for A and B only: deep mode gives B, the innermost match;
            // shallow mode gives A.
            return obj
                .Cash()
                .IfIs<IComposite<T>, T>(cast => GetBase(cast.Base, predicateGetIt, deep)) ??
                (deep && predicateGetIt(obj) ? obj : default(T));
        }

        /// <summary>
        /// 获取基础对象
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns>返回基础对象或者null</returns>
        public static T GetBase<T>(T obj) where T : class
        {
            // Follows Base links until an object is not IComposite<T>, and returns that innermost
            // object.
            if (obj == null) return null;
            // When a composite's Base is null, the inner call returns null and ?? falls back to
            // that composite. So for A.Base = B and B.Base = null, the result is B.
            return obj
                .Cash()
                .IfIs<IComposite<T>, T>(cast =>
                {
                    return GetBase(cast.Base);
                }) ?? obj;
        }

        /// <summary>
        /// 获取基础对象，负责得到对象的委托不能返回null。当委托返回null时将不会继续递归。
        /// </summary>
        /// <param name="obj">对象</param>
        /// <param name="baseSelector">负责得到对象的委托</param>
        /// <returns>返回基础对象或者null</returns>
        public static T GetBase<T>(T obj, Func<T, T> baseSelector) where T : class
        {
            // A null obj makes IfNotNull yield null, and null ?? null is null. Otherwise the
            // result is the last non-null object in the chain obj, baseSelector(obj) and so on;
            // for A -> B -> null this is B.
            Checker.ArgumentNotNull(baseSelector, 1, null);
            return obj
                .Cash()
                .IfNotNull(cast_obj => GetBase(baseSelector(cast_obj), baseSelector)) ?? obj;
        }

        /// <summary>
        /// 获取基础对象，负责得到对象的委托不能返回null。当委托返回null时将不会继续递归。
        /// </summary>
        /// <param name="obj">对象</param>
        /// <param name="predicateGetIt">获取对象的条件</param>
        /// <param name="baseSelector">负责得到对象的委托</param>
        /// <returns>返回基础对象或者null</returns>
        public static T GetBase<T>(T obj, Func<T, T> baseSelector, Predicate<T> predicateGetIt) where T : class
        {
            Checker.ArgumentNotNull(baseSelector, 1, null);
            // Gives the deepest object in the selector chain that satisfies the predicate, or null
            // if none does. For A -> B -> C -> null with the predicate true for A and B, C yields
            // null, so B is returned.
            return obj
                .Cash()
                .IfNotNull(cast_obj => GetBase(baseSelector(cast_obj), baseSelector, predicateGetIt)) ??
                (obj != null && predicateGetIt(obj) ? obj : default(T));
        }

        #endregion GetBase

        #region Factory

        /// <summary>
        /// The selector is never invoked; it exists only so that T can be inferred, for example
        /// from a lambda that returns an anonymous type.
        /// </summary>
        public static TypeInference<T>.TypeFactory Factory<T>(Func<T> selector)
        {
            return TypeInference<T>.Factory;
        }

        #endregion Factory

        #region KeyValuePair

        public static KeyValuePair<TKey, TValue> KeyValuePair<TKey, TValue>(TKey key, TValue value)
        {
            return new KeyValuePair<TKey, TValue>(key, value);
        }

        #endregion KeyValuePair

        #region Switch

        public static TypeInference.CashedItem<T> Null<T>() where T : class
        {
            // The item is default(T), which is null here because of the class constraint.
            return new CashedItem<T> { };
        }

        public static TypeInference.CashedItem<T> Cash<T>(this T item)
        {
            // Entry point of the fluent chain: the value is wrapped, and members of CashedItem
            // then act on it.
            return new TypeInference.CashedItem<T>(item);
        }

        public static TypeInference.TypeSwitcher<TTest> TypeSwitch<TTest>(this CashedItem<TTest> test)
            where TTest : class
        {
            // The new switcher starts in the continuing state, with no case matched yet.
            return new TypeInference.TypeSwitcher<TTest>(test.Item);
        }

        public static TypeInference.TypeSwitcher<TTest, TResult> TypeSwitch<TTest, TResult>(this CashedItem<TTest> test, TResult @default)
            where TTest : class
        {
            // @default is kept only as the Result while no case has matched; Default(...) still
            // calls its selector in that state, so @default is readable only through Result.
            return new TypeSwitcher<TTest, TResult>(test.Item, @default);
        }

        #region Collections

        #region Set

        public static SortedSet<T> CreateSet<T>(this IComparer<T> comparer, IEnumerable<T> copy = null)
        {
            // copy is optional; how a null copy is treated is decided by the factory's SortedSet
            // method.
            return TypeInference<T>.Factory.SortedSet(comparer, copy);
        }

        public static HashSet<T> CreateSet<T>(this IEqualityComparer<T> comparer, IEnumerable<T> copy = null)
        {
            return TypeInference<T>.Factory.HashSet(comparer, copy);
        }

        #endregion Set

        #region Key/Value

        public static Func<TKey, TValue> Getter<TKey, TValue>(this IKeyValueCollection<TKey, TValue> collection)
        {
            // The closure keeps the collection, so every call reads its current contents.
            return index => collection[index];
        }

        public static Action<TKey, TValue> Setter<TKey, TValue>(this IKeyValueSetter<TKey, TValue> collection)
        {
            // Each call of the returned delegate writes through the collection's indexer at that
            // moment.
            return (index, value) => collection[index] = value;
        }

        #endregion Key/Value

        #endregion Collections

        #endregion Switch

        #region Limit

        /// <summary>
        /// 返回区间内的值。
        /// </summary>
        public static T Limit<T>(this T value, T min, T max) where T : struct, IComparable<T>
        {
            // The lower bound is tested first. Limit(15, 0, 10) gives 10 and Limit(-3, 0, 10)
            // gives 0. min and max are not compared with each other: with min 10 and max 5, the
            // value 7 gives 10.
            if (value.CompareTo(min) < 0)
                return min;
            if (value.CompareTo(max) > 0)
                return max;
            return value;
        }

        /// <summary>
        /// 返回在某个最大边界以下的值。
        /// </summary>
        public static T LimitMax<T>(this T value, T max) where T : struct, IComparable<T>
        {
            // Only the upper bound applies: LimitMax(12, 10) gives 10, and 8 stays 8.
            if (value.CompareTo(max) > 0)
                return max;
            return value;
        }

        /// <summary>
        /// 返回在某个最小边界以上的值。
        /// </summary>
        public static T LimitMin<T>(this T value, T min) where T : struct, IComparable<T>
        {
            // Only the lower bound applies: LimitMin(-1, 0) gives 0.
            if (value.CompareTo(min) < 0)
                return min;
            return value;
        }

        #endregion Limit

        #endregion Generic

        #region Swap

        public static void Swap<T>(ref T a, ref T b)
        {
            // The temporary is needed because a and b may refer to the same storage; in that case
            // the swap leaves the value unchanged.
            var swap = a;
            a = b;
            b = swap;
        }

        public static void Swap<T>(this IList<T> list, int indexA, int indexB)
        {
            // Out-of-range indexes fail in the list's own indexer. Equal indexes leave the list as
            // it was.
            T swap = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = swap;
        }

        public static void Swap<T>(this IIOVector<T> vector, int indexA, int indexB)
        {
            // Values are read through the vector's indexer, but written through the
            // IIOKeyValueCollection<int, T> indexer.
            T swap = vector[indexA];
            ((IIOKeyValueCollection<int, T>)vector)[indexA] = vector[indexB];
            ((IIOKeyValueCollection<int, T>)vector)[indexB] = swap;
        }

        #endregion Swap

        /// <summary>
        /// The default instance, built with new TypeSwitcher&lt;TTest&gt;(), has Continue false;
        /// this stopped state is how a matched case makes every later Case and Default skip.
        /// </summary>
        public struct TypeSwitcher<TTest>
        {
            /// <summary>
            /// True while no case has matched; only the public constructor sets it.
            /// </summary>
            private readonly Boolean _continue;

            private readonly TTest _test;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public static new Boolean Equals(Object objA, Object objB)
            {
                return Object.Equals(objA, objB);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public static new Boolean ReferenceEquals(Object objA, Object objB)
            {
                return Object.ReferenceEquals(objA, objB);
            }

            public Boolean Continue
            {
                get { return _continue; }
            }

            public TTest Test
            {
                get { return _test; }
            }

            public TypeSwitcher(TTest test)
            {
                _continue = true;
                _test = test;
            }

            /// <summary>
            /// Switches to a result-producing switcher. A match converts the selector's result,
            /// through the implicit operator, into a stopped switcher that holds it. A miss keeps
            /// the switcher continuing, with default(TResult) as its result. After an earlier
            /// Action case has matched, the result is a stopped switcher holding default(TResult).
            /// The selector is checked for null only while continuing.
            /// </summary>
            public TypeSwitcher<TTest, TResult> Case<T, TResult>(Func<T, TResult> selector)
                where T : class
            {
                if (_continue)
                {
                    Checker.ArgumentNotNull(selector, 1, null);
                    T cast_test = _test as T;
                    if (cast_test != null)
                        return selector(cast_test);
                }
                return _continue ? new TypeSwitcher<TTest, TResult>(_test, default(TResult)) : new TypeSwitcher<TTest, TResult>();
            }

            public TypeSwitcher<TTest> Case<T>(Action<T> action)
                where T : class
            {
                if (_continue)
                {
                    Checker.ArgumentNotNull(action, 1, null);
                    // A null Test never matches, because as yields null; it falls through to
                    // Default.
                    T cast_test = _test as T;
                    if (cast_test != null)
                    {
                        action(cast_test);
                        // Returns the stopped default instance, so later cases and Default do
                        // nothing.
                        return new TypeSwitcher<TTest>();
                    }
                }
                return this;
            }

            public void Default(Action action)
            {
                // Unlike Case, the action is checked for null even after a match has stopped the
                // switch.
                Checker.ArgumentNotNull(action, 1, null);
                if (_continue)
                    action();
            }

            public override String ToString()
            {
                return _continue ? "continue" : "broken";
            }
        }

        /// <summary>
        /// Has two states: continuing, with the tested object and a fallback result, or stopped,
        /// holding the result of the matched case, built through the private constructor.
        /// </summary>
        public struct TypeSwitcher<TTest, TResult>
        {
            private readonly Boolean _continue;

            private readonly TTest _test;

            private readonly TResult _result;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public static new Boolean Equals(Object objA, Object objB)
            {
                return Object.Equals(objA, objB);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public static new Boolean ReferenceEquals(Object objA, Object objB)
            {
                return Object.ReferenceEquals(objA, objB);
            }

            public Boolean Continue
            {
                get { return _continue; }
            }

            public TTest Test
            {
                get { return _test; }
            }

            public TResult Result
            {
                get { return _result; }
            }

            public TypeSwitcher(TTest test, TResult @default)
            {
                _continue = true;
                _test = test;
                _result = @default;
            }

            /// <summary>
            /// Lets Case bodies return a plain TResult, which becomes a stopped switcher carrying
            /// it.
            /// </summary>
            public static implicit operator TypeSwitcher<TTest, TResult>(TResult result)
            {
                return new TypeSwitcher<TTest, TResult>(result);
            }

            private TypeSwitcher(TResult result)
            {
                // Test is cleared once a case has matched, since later cases must not test again.
                _continue = false;
                _test = default(TTest);
                this._result = result;
            }

            /// <summary>
            /// The first matching case wins; after a match this returns itself unchanged, keeping
            /// that result.
            /// </summary>
            public TypeSwitcher<TTest, TResult> Case<T>(Func<T, TResult> selector)
                where T : class
            {
                if (_continue)
                {
                    Checker.ArgumentNotNull(selector, 1, null);
                    T cast_test = _test as T;
                    if (cast_test != null)
                        return selector(cast_test);
                }
                return this;
            }

            public TResult Default(Func<TResult> selector)
            {
                Checker.ArgumentNotNull(selector, 1, null);
                // While no case has matched, the selector supplies the value, so a fallback given
                // to TypeSwitch is not used here.
                return _continue ? selector() : _result;
            }

            public TResult Default(Func<TTest, TResult> selector)
            {
                Checker.ArgumentNotNull(selector, 1, null);
                return _continue ? selector(_test) : _result;
            }

            /// <summary>
            /// The later type in the chain is tried first. If Test is already a T2, selector2 is
            /// applied directly; if it is only a T1, it is first converted with selector1.
            /// </summary>
            public TypeSwitcher<TTest, TResult> Case<T1, T2>(Func<T1, T2> selector1, Func<T2, TResult> selector2)
                where T1 : class
                where T2 : class
            {
                T2 cast_test2 = _test as T2;
                if (cast_test2 != null)
                    return selector2(cast_test2);
                T1 cast_test1 = _test as T1;
                if (cast_test1 != null)
                {
                    var test = selector2(selector1(cast_test1));
                    return test;
                }
                return this;
            }

            /// <summary>
            /// Same idea over three stages: T3 is tried first, then T2 through selector2, then T1
            /// through selector1 and selector2.
            /// </summary>
            public TypeSwitcher<TTest, TResult> Case<T1, T2, T3>(Func<T1, T2> selector1, Func<T2, T3> selector2, Func<T3, TResult> selector3)
                where T1 : class
                where T2 : class
                where T3 : class
            {
                T3 cast_test3 = _test as T3;
                if (cast_test3 != null)
                    return selector3(cast_test3);
                T2 cast_test2 = _test as T2;
                if (cast_test2 != null)
                {
                    var test = selector3(selector2(cast_test2));
                    return test;
                }
                T1 cast_test1 = _test as T1;
                if (cast_test1 != null)
                {
                    var test = selector3(selector2(selector1(cast_test1)));
                    return test;
                }
                return this;
            }

            public override String ToString()
            {
                // Shows "continue" while unmatched, and otherwise the result's text; it falls back
                // to "broken" when ToStringOrNull gives null.
                return _continue ? "continue" : _result.ToStringOrNull() ?? "broken";
            }
        }

        public partial struct CashedItem<T> : IEquatable<CashedItem<T>>, IIOValue<T>
        {
            /// <summary>
            /// Not readonly, because the IIOValue&lt;T&gt;.Value setter writes it. A write through
            /// that interface on a boxed copy changes only the boxed copy.
            /// </summary>
            private T _item;

            [EditorBrowsable(EditorBrowsableState.Never)]
            public static new Boolean Equals(Object objA, Object objB)
            {
                return Object.Equals(objA, objB);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public static new Boolean ReferenceEquals(Object objA, Object objB)
            {
                return Object.ReferenceEquals(objA, objB);
            }

            public static implicit operator CashedItem<T>(T item)
            {
                // Lets any T be passed or returned where a CashedItem<T> is expected; Select and
                // the related methods rely on this.
                return new CashedItem<T>(item);
            }

            public static explicit operator T(CashedItem<T> obj)
            {
                return obj.Item;
            }

            public static Boolean operator ==(CashedItem<T> left, CashedItem<T> right)
            {
                return left.Equals(right);
            }

            public static Boolean operator !=(CashedItem<T> left, CashedItem<T> right)
            {
                return !left.Equals(right);
            }

            public override int GetHashCode()
            {
                // Null gives 0, which matches Equals treating two null items as equal.
                return _item == null ? 0 : _item.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                // Another CashedItem<T> is compared by item; any other object is compared with the
                // item itself. So Cash(5).Equals((object)5) is true, and a null item equals only a
                // null object.
                if (obj != null && obj.GetType() == typeof(TypeInference.CashedItem<T>))
                    return Equals((TypeInference.CashedItem<T>)obj);
                else
                    return _item == null ? (obj == null) : _item.Equals(obj);
            }

            public bool Equals(CashedItem<T> other)
            {
                // Uses EqualityComparer<T>.Default, so two null items are equal and no boxing is
                // needed for value types.
                return EqualityComparer<T>.Default.Equals(_item, other._item);
            }

            public T Item
            {
                get { return _item; }
            }

            T IIOValue<T>.Value
            {
                get { return _item; }
                set { _item = value; }
            }

            public CashedItem(T item)
            {
                _item = item;
            }

            public override String ToString()
            {
                return OperationInfo.ToStringFormated(_item);
            }

            #region Cash

            public T Coalesce(T @else)
            {
                // For a non-nullable value type the item is never null, so @else is never
                // returned.
                return _item != null ? _item : @else;
            }

            public TResult Convert<TResult>(Func<T, TResult> selector)
            {
                // The selector is called even when the item is null.
                Checker.ArgumentNotNull(selector, 1, null);
                return selector(_item);
            }

            public TResult If<TResult>(Predicate<T> test,
                Func<T, TResult> @true, Func<T, TResult> @false)
            {
                Checker.ArgumentNotNull(test, 1, null);
                Checker.ArgumentNotNull(@true, 1, null);
                Checker.ArgumentNotNull(@false, 1, null);

                // The test runs once; its result picks which branch is invoked with the item.
                var result = (test(_item) ? @true : @false)(_item);
                return result;
            }

            public T If(Predicate<T> test, Func<T, T> selector)
            {
                Checker.ArgumentNotNull(test, 1, null);
                Checker.ArgumentNotNull(selector, 1, null);

                if (test(_item))
                    return selector(_item);
                else
                    return _item;
            }

            public TResult IfNotNull<TResult>(Func<T, TResult> selector, TResult @else = default(TResult))
            {
                Checker.ArgumentNotNull(selector, 1, null);
                // Example: a null string item with selector s => s.Length gives the @else value of
                // 0.
                var result = (_item != null) ? selector(_item) : @else;
                return result;
            }

            public TResult IfNotNull<TResult>(Func<T, TResult> selector, Func<TResult> @else)
            {
                Checker.ArgumentNotNull(selector, 1, null);
                Checker.ArgumentNotNull(@else, 1, null);

                var result = (_item != null) ? selector(_item) : @else();
                return result;
            }

            public TResult IfIs<TCast, TResult>(Func<TCast, TResult> selector, TResult @else = default(TResult))
                where TCast : class
            {
                // A null item or an item of the wrong type yields @else. With an object item "x",
                // IfIs<string, int>(s => s.Length) gives 1, while the item 5 gives 0.
                TCast cast_item = _item as TCast;
                if (cast_item == null)
                    return @else;
                var result = selector(cast_item);
                return result;
            }

            public TResult IfIs<TCast, TResult>(Func<TCast, TResult> selector, Func<TResult> @else)
                where TCast : class
            {
                Checker.ArgumentNotNull(selector, 1, null);
                Checker.ArgumentNotNull(@else, 1, null);

                // The lazy @else is invoked only when the cast fails, so any cost it has is paid
                // only then.
                TCast cast_item = _item as TCast;
                if (cast_item == null)
                    return @else();
                var result = (_item != null) ? selector(cast_item) : @else();
                return result;
            }

            #endregion Cash

            #region LINQ

            /// <summary>
            /// The TResult returned by Convert is wrapped again through the implicit conversion, so
            /// chains keep going. A Select method also lets the compiler turn "from x in
            /// item.Cash() select f(x)" into a call to it.
            /// </summary>
            public CashedItem<TResult> Select<TResult>(Func<T, TResult> selector)
            {
                return Convert(selector);
            }

            public CashedItem<TResult> SelectIf<TResult>(Predicate<T> test,
                Func<T, TResult> @true, Func<T, TResult> @false)
            {
                return If(test, @true, @false);
            }

            public CashedItem<T> SelectIf(Predicate<T> test, Func<T, T> selector)
            {
                return If(test, selector);
            }

            public CashedItem<TResult> SelectIfNotNull<TResult>(Func<T, TResult> selector, TResult @else = default(TResult))
            {
                return this.IfNotNull<TResult>(selector, @else);
            }

            public CashedItem<TResult> SelectIfNotNull<TResult>(Func<T, TResult> selector, Func<TResult> @else)
            {
                return this.IfNotNull<TResult>(selector, @else);
            }

            public CashedItem<TResult> SelectIfIs<TCast, TResult>(Func<TCast, TResult> selector, TResult @else = default(TResult))
                where TCast : class
            {
                return this.IfIs<TCast, TResult>(selector, @else);
            }

            public CashedItem<TResult> SelectIfIs<TCast, TResult>(Func<TCast, TResult> selector, Func<TResult> @else)
                where TCast : class
            {
                return this.IfIs<TCast, TResult>(selector, @else);
            }

            #endregion LINQ

            #region LINQ-like

            public CashedItem<T> Do(Action<T> action)
            {
                // A null action is skipped without an error. The returned value is a copy of this
                // struct.
                if (action != null)
                    action(_item);
                return this;
            }

            public T WriteLine(String prefix = "", NumberFormat format = null, System.IO.TextWriter writer = null)
            {
                // Null arguments fall back to defaults: the DefaultFloat format, Console.Out, and
                // an empty prefix.
                format = format ?? NumberFormats.DefaultFloat;
                writer = writer ?? System.Console.Out;
                prefix = prefix ?? "";
                writer.WriteLine(prefix + _item.ToString(format));
                // Returns the raw item, not a CashedItem, so the chain ends here with the value.
                return _item;
            }

            public T WriteLine(Func<T, String> selector, System.IO.TextWriter writer = null)
            {
                Checker.ArgumentNotNull(selector, 1, null);
                writer = writer ?? System.Console.Out;
                writer.WriteLine(selector(_item));
                return _item;
            }

            public TypeInference<T>.TypeFactory Factory
            {
                get { return TypeInference<T>.Factory; }
            }

            #endregion LINQ_like

            #region Additional

            /// <summary>
            /// The default count of -1 goes to Sequence.Loop. Zero gives an empty sequence, 1 gives
            /// a one-item sequence, and larger counts use Enumerable.Repeat.
            /// </summary>
            public IEnumerable<T> Repeat(int count = -1)
            {
                if (count < 0)
                    return Sequence.Loop(_item);
                else if (count == 0)
                    return Enumerable.Empty<T>();
                else if (count == 1)
                    return Enumerate(_item);
                else
                    return Enumerable.Repeat(_item, count);
            }

            public IEnumerable<T> For(Predicate<T> takeWhile, Func<T, T> nextSelector)
            {
                // Only nextSelector is checked here; takeWhile is passed on to Sequence.For
                // unchecked, and the item is the first value.
                Checker.ArgumentNotNull(nextSelector, 1, null);

                var values = Sequence.For(_item, takeWhile, nextSelector);
                return values;
            }

            #endregion Additional

            #region KeyValuePair

            public Indexed<T> WithIndex(int index)
            {
                // The index comes first and the item second, in the order Indexed<T>'s constructor
                // takes them.
                return new Indexed<T>(index, _item);
            }

            public Indexed2<T> WithIndex(Int32 i, Int32 j)
            {
                return new Indexed2<T>(i, j, _item);
            }

            public KeyValuePair<TKey, T> WithKey<TKey>(TKey key)
            {
                // The item becomes the value and the argument becomes the key; WithValue below
                // does the reverse.
                return TypeInference.KeyValuePair(key, _item);
            }

            public KeyValuePair<T, TValue> WithValue<TValue>(TValue value)
            {
                return TypeInference.KeyValuePair(_item, value);
            }

            public Tuple<T1, T2, T> WithTuple<T1, T2>(Tuple<T1, T2> tuple)
            {
                // The item is appended as the last component. A null tuple throws
                // NullReferenceException when its Item1 is read.
                return Tuple.Create(tuple.Item1, tuple.Item2, _item);
            }

            public Tuple<T1, T2, T3, T> WithTuple<T1, T2, T3>(Tuple<T1, T2, T3> tuple)
            {
                return Tuple.Create(tuple.Item1, tuple.Item2, tuple.Item3, _item);
            }

            public Tuple<T1, T2, T3, T4, T> WithTuple<T1, T2, T3, T4>(Tuple<T1, T2, T3, T4> tuple)
            {
                return Tuple.Create(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, _item);
            }

            #endregion KeyValuePair

            public Func<T> Func()
            {
                // Anonymous methods inside a struct cannot use this, so the item is copied to a
                // local. The delegate then returns that copy, even if the item is later replaced
                // through IIOValue<T>.
                T item = _item;
                return () => item;
            }
        }
    }
}
