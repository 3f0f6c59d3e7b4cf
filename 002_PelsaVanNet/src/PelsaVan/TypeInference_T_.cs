/*
 * Lets callers name a type once and have the compiler infer it elsewhere. TypeInference<T> and its
 * single TypeFactory return the lambdas, expressions and arrays they are given typed with T,
 * either unchanged or passed through the non-generic TypeInference, and they build standard
 * collections of T. The factory is reached through Factory, and WithKey or WithValue switch to the
 * factory of a KeyValuePair. That makes chains such as Factory.WithValue(...).List() build typed
 * collections without spelling out the element type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;


namespace PelsaVan
{
    public static class TypeInference<T>
    {
        #region Overloaded methods

        /// <summary>
        /// Holds no state; an instance only carries T for overload resolution, and the private
        /// constructor keeps __factory as the single instance for each closed T.
        /// </summary>
        public sealed class TypeFactory : ComponentModel.PelsaVanCore.NonElement
        {
            private TypeFactory()
            {
            }

            /// <summary>
            /// Returns null rather than any text, and is hidden from editor completion lists.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            sealed public override string ToString()
            {
                return null;
            }

            /// <summary>
            /// Created once for each closed type T when that type initializes, and handed out by
            /// Factory.
            /// </summary>
            internal static readonly TypeFactory __factory = new TypeFactory();


            /// <summary>
            /// The argument is never read. It only lets the caller supply TValue by passing
            /// TypeInference&lt;TValue&gt;.Factory, and the result is the factory for
            /// KeyValuePair&lt;T, TValue&gt;.
            /// </summary>
            public TypeInference<KeyValuePair<T, TValue>>.TypeFactory WithValue<TValue>(TypeInference<TValue>.TypeFactory value = null)
            {
                return TypeInference<KeyValuePair<T, TValue>>.Factory;
            }

            /// <summary>
            /// Mirror of WithValue with T as the value: the unread key argument fixes TKey, giving
            /// the factory for KeyValuePair&lt;TKey, T&gt;.
            /// </summary>
            public TypeInference<KeyValuePair<TKey, T>>.TypeFactory WithKey<TKey>(TypeInference<TKey>.TypeFactory key = null)
            {
                return TypeInference<KeyValuePair<TKey, T>>.Factory;
            }

            /// <summary>
            /// Returns the delegate it is given; the declared parameter type lets a lambda be
            /// written without annotating its T parameter.
            /// </summary>
            public System.Func<T, TResult> Func<TResult>(System.Func<T, TResult> func)
            {
                return func;
            }

            public System.Func<T, T, TResult> Func<TResult>(System.Func<T, T, TResult> func)
            {
                return func;
            }

            /// <summary>
            /// The same identity for a selector that also receives an int, the shape used by
            /// indexed LINQ overloads such as Select((x, i) =&gt; ...).
            /// </summary>
            public System.Func<T, int, TResult> Selector<TResult>(System.Func<T, int, TResult> func)
            {
                return func;
            }

            /// <summary>
            /// The argument is a lambda expression that takes a Func&lt;T, T&gt; and yields an
            /// Expression&lt;Func&lt;T, T&gt;&gt;; turning it into a callable delegate is left to
            /// the non-generic TypeInference.Func&lt;T&gt;.
            /// </summary>
            public System.Func<T, T> Func(System.Linq.Expressions.Expression<System.Func<System.Func<T, T>, System.Linq.Expressions.Expression<System.Func<T, T>>>> recursiveDefinition)
            {
                return TypeInference.Func<T>(recursiveDefinition);
            }

            /// <summary>
            /// Same as the previous overload but with a result type TResult; here
            /// TypeInference.Func is called without an explicit type argument, so that argument is
            /// inferred from recursiveDefinition.
            /// </summary>
            public System.Func<T, TResult> Func<TResult>(System.Linq.Expressions.Expression<System.Func<System.Func<T, TResult>, System.Linq.Expressions.Expression<System.Func<T, TResult>>>> recursiveDefinition)
            {
                return TypeInference.Func(recursiveDefinition);
            }

            /// <summary>
            /// The Action overloads forward to the non-generic TypeInference.Action, while
            /// Comparison and EqualityComparison below return their argument as it is.
            /// </summary>
            public System.Action<T> Action(System.Action<T> action)
            {
                return TypeInference.Action(action);
            }

            public System.Action<T, T> Action(System.Action<T, T> action)
            {
                return TypeInference.Action(action);
            }

            public Comparison<T> Comparison(Comparison<T> comparison)
            {
                return comparison;
            }

            public EqualityComparison<T> EqualityComparison(EqualityComparison<T> comparison)
            {
                return comparison;
            }

            /// <summary>
            /// The Expression overloads let a lambda be written as an expression tree typed with T,
            /// with no parameter annotations, and hand it to TypeInference.Expression.
            /// </summary>
            public System.Linq.Expressions.Expression<System.Func<T, TResult>> Expression<TResult>(System.Linq.Expressions.Expression<System.Func<T, TResult>> ex)
            {
                return TypeInference.Expression(ex);
            }

            public System.Linq.Expressions.Expression<System.Func<T, T, TResult>> Expression<TResult>(System.Linq.Expressions.Expression<System.Func<T, T, TResult>> ex)
            {
                return TypeInference.Expression(ex);
            }

            public System.Linq.Expressions.Expression<System.Action<T>> Expression(System.Linq.Expressions.Expression<System.Action<T>> ex)
            {
                return TypeInference.Expression(ex);
            }

            public System.Linq.Expressions.Expression<System.Action<T, T>> Expression(System.Linq.Expressions.Expression<System.Action<T, T>> ex)
            {
                return TypeInference.Expression(ex);
            }

            /// <summary>
            /// The unread arg only supplies TKey, as in WithKey. Constructor choice: a copy wins
            /// over capacity, and capacity is used only when above zero, so the default -1 or a 0
            /// gives an empty dictionary with default sizing. For example, comparer null, copy null
            /// and capacity 8 give new Dictionary(8).
            /// </summary>
            public Dictionary<TKey, T> Dictionary<TKey>(TypeInference<TKey>.TypeFactory arg, IEqualityComparer<TKey> comparer = null, IDictionary<TKey, T> copy = null, int capacity = -1)
            {
                // When no comparer is passed, TypeInference.Cash(copy).IfIs receives a lambda that
                // reads Comparer from a Dictionary<TKey, T> and a null fallback, so a copied
                // dictionary can lend its comparer. If the result is still null, the second branch
                // is taken.
                if (comparer == null) comparer = TypeInference.Cash(copy).IfIs((Dictionary<TKey, T> dict) => dict.Comparer, (IEqualityComparer<TKey>)null);

                if (comparer != null)
                {
                    // The copy takes precedence, and capacity is then ignored.
                    if (copy != null) return new Dictionary<TKey, T>(copy, comparer);

                    if (capacity > 0) return new Dictionary<TKey, T>(capacity, comparer);
                    else return new Dictionary<TKey, T>(comparer);
                }
                else
                {
                    if (copy != null) return new Dictionary<TKey, T>(copy);

                    if (capacity > 0) return new Dictionary<TKey, T>(capacity);
                    else return new Dictionary<TKey, T>();
                }
            }

            /// <summary>
            /// SortedDictionary has no capacity constructor, so capacity is accepted and ignored
            /// here. Otherwise the same precedence as Dictionary applies, and the fallback
            /// IComparer is taken from a SortedDictionary copy.
            /// </summary>
            public SortedDictionary<TKey, T> SortedDictionary<TKey>(TypeInference<TKey>.TypeFactory arg, IComparer<TKey> comparer = null, IDictionary<TKey, T> copy = null, int capacity = -1)
            {
                if (comparer == null) comparer = TypeInference.Cash(copy).IfIs((SortedDictionary<TKey, T> dict) => dict.Comparer, (IComparer<TKey>)null);

                if (comparer != null)
                {
                    if (copy != null) return new SortedDictionary<TKey, T>(copy, comparer);
                    else return new SortedDictionary<TKey, T>(comparer);
                }
                else
                {
                    if (copy != null) return new SortedDictionary<TKey, T>(copy);
                    else return new SortedDictionary<TKey, T>();
                }
            }

            /// <summary>
            /// SortedList follows the Dictionary rules: a copy wins, then a capacity above zero,
            /// else an empty list; the fallback comparer comes from a SortedList copy.
            /// </summary>
            public SortedList<TKey, T> SortedList<TKey>(TypeInference<TKey>.TypeFactory arg, IComparer<TKey> comparer = null, IDictionary<TKey, T> copy = null, int capacity = -1)
            {
                if (comparer == null) comparer = TypeInference.Cash(copy).IfIs((SortedList<TKey, T> dict) => dict.Comparer, (IComparer<TKey>)null);

                if (comparer != null)
                {
                    if (copy != null) return new SortedList<TKey, T>(copy, comparer);

                    if(capacity > 0) return new SortedList<TKey, T>(capacity, comparer);
                    else return new SortedList<TKey, T>(comparer);
                }
                else
                {
                    if (copy != null) return new SortedList<TKey, T>(copy);

                    if (capacity > 0) return new SortedList<TKey, T>(capacity);
                    else return new SortedList<TKey, T>();
                }
            }

            /// <summary>
            /// Same construction as the overload that takes a TKey factory, for callers who give
            /// TKey explicitly or let it be inferred from comparer or copy.
            /// </summary>
            public Dictionary<TKey, T> Dictionary<TKey>(IEqualityComparer<TKey> comparer = null, IDictionary<TKey, T> copy = null, int capacity = -1)
            {
                if (comparer == null) comparer = TypeInference.Cash(copy).IfIs((Dictionary<TKey, T> dict) => dict.Comparer, (IEqualityComparer<TKey>)null);

                if (comparer != null)
                {
                    if (copy != null) return new Dictionary<TKey, T>(copy, comparer);

                    if (capacity > 0) return new Dictionary<TKey, T>(capacity, comparer);
                    else return new Dictionary<TKey, T>(comparer);
                }
                else
                {
                    if (copy != null) return new Dictionary<TKey, T>(copy);

                    if (capacity > 0) return new Dictionary<TKey, T>(capacity);
                    else return new Dictionary<TKey, T>();
                }
            }

            /// <summary>
            /// Same rules as the SortedDictionary overload above; capacity is again ignored.
            /// </summary>
            public SortedDictionary<TKey, T> SortedDictionary<TKey>(IComparer<TKey> comparer = null, IDictionary<TKey, T> copy = null, int capacity = -1)
            {
                if (comparer == null) comparer = TypeInference.Cash(copy).IfIs((SortedDictionary<TKey, T> dict) => dict.Comparer, (IComparer<TKey>)null);

                if (comparer != null)
                {
                    if (copy != null) return new SortedDictionary<TKey, T>(copy, comparer);
                    else return new SortedDictionary<TKey, T>(comparer);
                }
                else
                {
                    if (copy != null) return new SortedDictionary<TKey, T>(copy);
                    else return new SortedDictionary<TKey, T>();
                }
            }

            /// <summary>
            /// Same rules as the SortedList overload above.
            /// </summary>
            public SortedList<TKey, T> SortedList<TKey>(IComparer<TKey> comparer = null, IDictionary<TKey, T> copy = null, int capacity = -1)
            {
                if (comparer == null) comparer = TypeInference.Cash(copy).IfIs((SortedList<TKey, T> dict) => dict.Comparer, (IComparer<TKey>)null);

                if (comparer != null)
                {
                    if (copy != null) return new SortedList<TKey, T>(copy, comparer);

                    if(capacity > 0) return new SortedList<TKey, T>(capacity, comparer);
                    else return new SortedList<TKey, T>(comparer);
                }
                else
                {
                    if (copy != null) return new SortedList<TKey, T>(copy);

                    if (capacity > 0) return new SortedList<TKey, T>(capacity);
                    else return new SortedList<TKey, T>();
                }
            }

            /// <summary>
            /// A comparer, whether passed in or taken from a SortedSet copy, goes to the
            /// constructor; with neither, the default comparer for T orders the set.
            /// </summary>
            public SortedSet<T> SortedSet(IComparer<T> comparer = null, IEnumerable<T> copy = null)
            {
                if (comparer == null) comparer = TypeInference.Cash(copy).IfIs((SortedSet<T> set) => set.Comparer, (IComparer<T>)null);

                if (comparer != null)
                {
                    if (copy != null) return new SortedSet<T>(copy, comparer);
                    else return new SortedSet<T>(comparer);
                }
                else
                {
                    if (copy != null) return new SortedSet<T>(copy);
                    else return new SortedSet<T>();
                }
            }

            /// <summary>
            /// Works like SortedSet, with the equality comparer taken from a HashSet copy;
            /// duplicates in copy collapse to a single element.
            /// </summary>
            public HashSet<T> HashSet(IEqualityComparer<T> comparer = null, IEnumerable<T> copy = null)
            {
                if (comparer == null) comparer = TypeInference.Cash(copy).IfIs((HashSet<T> set) => set.Comparer, (IEqualityComparer<T>)null);

                if (comparer != null)
                {
                    if (copy != null) return new HashSet<T>(copy, comparer);
                    else return new HashSet<T>(comparer);
                }
                else
                {
                    if (copy != null) return new HashSet<T>(copy);
                    else return new HashSet<T>();
                }
            }

            /// <summary>
            /// Queue, Stack and List take copy over capacity and use capacity only when it is above
            /// zero; when copy is given, capacity is ignored.
            /// </summary>
            public Queue<T> Queue(IEnumerable<T> copy = null, int capacity = -1)
            {
                if (copy != null) return new Queue<T>(copy);

                if (capacity > 0) return new Queue<T>(capacity);
                else return new Queue<T>();
            }

            public Stack<T> Stack(IEnumerable<T> copy = null, int capacity = -1)
            {
                // Stack pushes the copy in enumeration order, so the last item of copy ends up on
                // top.
                if (copy != null) return new Stack<T>(copy);

                if (capacity > 0) return new Stack<T>(capacity);
                else return new Stack<T>();
            }

            public List<T> List(IEnumerable<T> copy = null, int capacity = -1)
            {
                if (copy != null) return new List<T>(copy);

                if (capacity > 0) return new List<T>(capacity);
                else return new List<T>();
            }

            public LinkedList<T> LinkedList(IEnumerable<T> copy = null)
            {
                if (copy != null) return new LinkedList<T>(copy);
                else return new LinkedList<T>();
            }

            /// <summary>
            /// Returns the params array itself, so an array passed directly is not copied and
            /// changes to the result show in the caller's array; with no arguments it is an empty
            /// array.
            /// </summary>
            public T[] Array(params T[] array)
            {
                return array;
            }

            public IEnumerable<T> Empty()
            {
                return System.Linq.Enumerable.Empty<T>();
            }
        }

        #endregion

        /// <summary>
        /// Equals and ReferenceEquals only forward to object and carry EditorBrowsable(Never), so
        /// completion lists on TypeInference&lt;T&gt; do not offer them.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }

        /// <summary>
        /// The static members below behave exactly like the TypeFactory members of the same name,
        /// for use as TypeInference&lt;T&gt;.Func(...) without going through Factory.
        /// </summary>
        public static System.Func<T, TResult> Func<TResult>(System.Func<T, TResult> func)
        {
            return func;
        }

        public static System.Func<T, T, TResult> Func<TResult>(System.Func<T, T, TResult> func)
        {
            return func;
        }

        public static System.Func<T, int, TResult> Selector<TResult>(System.Func<T, int, TResult> func)
        {
            return func;
        }

        public static System.Func<T, T> Func(System.Linq.Expressions.Expression<System.Func<System.Func<T, T>, System.Linq.Expressions.Expression<System.Func<T, T>>>> recursiveDefinition)
        {
            return TypeInference.Func<T>(recursiveDefinition);
        }

        public static System.Func<T, TResult> Func<TResult>(System.Linq.Expressions.Expression<System.Func<System.Func<T, TResult>, System.Linq.Expressions.Expression<System.Func<T, TResult>>>> recursiveDefinition)
        {
            return TypeInference.Func(recursiveDefinition);
        }

        public static System.Action<T> Action(System.Action<T> action)
        {
            return TypeInference.Action(action);
        }

        public static Action<T, T> Action(Action<T, T> action)
        {
            return TypeInference.Action(action);
        }

        public static Comparison<T> Comparison(Comparison<T> comparison)
        {
            return comparison;
        }

        public static EqualityComparison<T> EqualityComparison(EqualityComparison<T> comparison)
        {
            return comparison;
        }

        public static System.Linq.Expressions.Expression<System.Func<T, TResult>> Expression<TResult>(System.Linq.Expressions.Expression<System.Func<T, TResult>> ex)
        {
            return TypeInference.Expression(ex);
        }

        public static System.Linq.Expressions.Expression<System.Func<T, T, TResult>> Expression<TResult>(System.Linq.Expressions.Expression<System.Func<T, T, TResult>> ex)
        {
            return TypeInference.Expression(ex);
        }

        public static System.Linq.Expressions.Expression<System.Action<T>> Expression(System.Linq.Expressions.Expression<System.Action<T>> ex)
        {
            return TypeInference.Expression(ex);
        }

        public static System.Linq.Expressions.Expression<System.Action<T, T>> Expression(System.Linq.Expressions.Expression<System.Action<T, T>> ex)
        {
            return TypeInference.Expression(ex);
        }

        /// <summary>
        /// Returns the single TypeFactory for T, created with the type; it is the entry point for
        /// WithKey, WithValue and the collection builders.
        /// </summary>
        public static TypeFactory Factory
        {
            get { return TypeFactory.__factory; }
        }
    }

    /// <summary>
    /// A two-argument bool delegate, the equality counterpart to Comparison&lt;T&gt;, which the
    /// EqualityComparison helpers return unchanged.
    /// </summary>
    public delegate bool EqualityComparison<in T>(T x, T y);
}
