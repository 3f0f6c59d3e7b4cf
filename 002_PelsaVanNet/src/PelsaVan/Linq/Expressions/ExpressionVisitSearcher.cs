/*
 * Base for visitors that answer yes or no about an expression tree. VisitContains clears a flag
 * and walks the tree; a subclass calls Find when it meets what it looks for, which sets the flag,
 * and from then on the base Visit hands each node back untouched without descending. The item
 * variant also keeps what Find was given and returns it through an out parameter. The flag and
 * item live on the instance, so searches on one instance must not overlap.
 */
using System.ComponentModel;
using System.Linq.Expressions;

namespace PelsaVan.Linq.Expressions
{
    /// <summary>
    /// 表达式访问查询器
    /// </summary>
    public abstract class ExpressionVisitSearcher : ExpressionVisitor
    {
        #region override
        /// <summary>
        /// Hides the inherited static Equals behind the same behaviour and keeps it out of editor
        /// completion.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }

        /// <summary>
        /// Sealed so no searcher can change identity equality or hashing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        private bool _found = false;

        /// <summary>
        /// 构造表达式访问查询器
        /// </summary>
        protected ExpressionVisitSearcher()
        {
        }

        /// <summary>
        /// 访问包含
        /// </summary>
        /// <param name="node">节点</param>
        /// <returns></returns>
        public bool VisitContains(Expression node)
        {
            Checker.ArgumentNotNull(node, 1, null);

            _found = false;
            this.Visit(node);
            return _found;
        }

        /// <summary>
        /// 访问
        /// </summary>
        /// <param name="node">节点</param>
        /// <returns></returns>
        public override Expression Visit(Expression node)
        {
            // Once found, returning the node unchanged skips its children and every later sibling.
            return _found ? node : base.Visit(node);
        }

        /// <summary>
        /// 查找
        /// </summary>
        /// <typeparam name="T">泛类型</typeparam>
        /// <param name="node">节点</param>
        /// <returns></returns>
        protected T Find<T>(T node)
        {
            // Returns the node unchanged so overrides can both record a hit and give the visitor
            // its expected result.
            _found = true;
            return node;
        }
    }

    /// <summary>
    /// 表达式访问项查询器
    /// </summary>
    /// <typeparam name="T">泛类型</typeparam>
    public abstract class ExpressionVisitItemSearcher<T> : ExpressionVisitSearcher
    {
        private T _found_item = default(T);

        /// <summary>
        /// 构造表达式访问项查询器
        /// </summary>
        protected ExpressionVisitItemSearcher()
        {
        }

        /// <summary>
        /// 访问包含
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        public bool VisitContains(Expression node, out T value)
        {
            // Reset first, so a search that finds nothing reports default rather than an item left
            // from an earlier call.
            _found_item = default(T);
            var result = VisitContains(node);
            value = _found_item;
            return result;
        }

        /// <summary>
        /// 查找
        /// </summary>
        /// <typeparam name="TNode">节点泛类型</typeparam>
        /// <param name="node">节点</param>
        /// <param name="item">查询项</param>
        /// <returns></returns>
        protected TNode Find<TNode>(TNode node, T item)
        {
            _found_item = item;
            return Find(node);
        }
    }
}
