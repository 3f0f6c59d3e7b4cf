using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace PelsaVan.Linq.Expressions
{
    /// <summary>
    /// Visits the expression tree, decomposes and collects matching expression of the tree.
    /// </summary>
    /// <typeparam name="T">The type of the <see cref="Expression"/> that the derived classes hope to collects.</typeparam>
    /// <seealso cref="ExpressionVisitorSingle"/>
    public abstract class ExpressionVisitDecomposer<T>
        : ExpressionVisitor
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB)
        { return Object.Equals(objA, objB); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool ReferenceEquals(object objA, object objB)
        { return Object.ReferenceEquals(objA, objB); }

        /// <summary>
        /// Sealed so that derived visitors keep the base equality and hash code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override bool Equals(object obj)
        { return base.Equals(obj); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override int GetHashCode()
        { return base.GetHashCode(); }

        private LinkedList<T> _items;

        protected LinkedList<T> DecomposedItems { get { return _items; } }

        protected void Add(IEnumerable<T> items)
        {
            // Add is valid only during a visit started by GetDecomposedItems. Items keep the order
            // in which they were added.
            Checker.StateTrue(_items != null);
            foreach (var item in items)
                _items.AddLast(item);
        }

        protected void Add(T item)
        {
            Checker.StateTrue(_items != null);
            _items.AddLast(item);
        }

        public LinkedList<T> GetDecomposedItems(Expression node)
        {
            Checker.ArgumentNotNull(node);
            // The field is non-null only while a visit runs, so a nested or overlapping call on
            // the same instance is rejected here.
            Checker.StateTrue(_items == null);

            _items = new LinkedList<T>();

            try
            {
                Visit(node);

                return _items;
            }
            finally
            {
                // This runs even when Visit throws, so the instance can be used again. The caller
                // still gets the list, because the return value is taken before the field is
                // cleared.
                _items = null;
            }
        }
    }


    /// <summary>
    /// Visits the expression tree, decomposes and collects matching expression of the tree.
    /// </summary>
    /// <typeparam name="T">The type of the <see cref="Expression"/> that the derived classes hope to collects.</typeparam>
    /// <seealso cref="ExpressionVisitor"/>
    public abstract class ExpressionVisitSingleDecomposer<T>
        : ExpressionVisitorSingle
    {
        private LinkedList<T> _items;

        protected LinkedList<T> DecomposedItems { get { return _items; } }

        protected void Add(IEnumerable<T> items)
        {
            Checker.StateTrue(_items != null);
            foreach (var item in items)
                _items.AddLast(item);
        }

        protected void Add(T item)
        {
            Checker.StateTrue(_items != null);
            _items.AddLast(item);
        }

        public LinkedList<T> GetDecomposedItems(Expression node)
        {
            Checker.ArgumentNotNull(node);
            // The same single-visit rule applies as in ExpressionVisitDecomposer.
            Checker.StateTrue(_items == null);

            _items = new LinkedList<T>();

            try
            {
                Visit(node);

                return _items;
            }
            finally
            {
                _items = null;
            }
        }
    }
}
