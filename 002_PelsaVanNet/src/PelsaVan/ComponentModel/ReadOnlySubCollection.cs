/*
 * Provides two read-only wrappers that expose a list, or an observable collection, as an IVector
 * of T. The vector's dimension is the element count, its indexes run from 0 to Count - 1, and its
 * type always reports the read-only edit mode. Both base classes wrap their source instead of
 * copying it, so later changes to the source show through. The observable version also passes on
 * the source's change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using PelsaVan.Numerics;
using PelsaVan.Reflection;

namespace PelsaVan.ComponentModel
{
    [Serializable]
    internal sealed class ReadOnlySubCollection<T> : System.Collections.ObjectModel.ReadOnlyCollection<T>, IVector<T>
    {
        /// <summary>
        /// <see cref="#ReferenceEquals(Object,Object)" />
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(Object objA, Object objB)
        {
            // These static members hide the ones inherited from Object only so that they can carry
            // EditorBrowsable(Never). They forward their arguments unchanged.
            return Object.Equals(objA, objB);
        }

        /// <summary>
        /// <see cref="#Equals(Object,Object)" />
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(Object objA, Object objB)
        {
            return Object.ReferenceEquals(objA, objB);
        }

        internal ReadOnlySubCollection(IList<T> list)
            : base(list)
        { }

        public override String ToString()
        {
            // Produces the element type's text from ToTypeString followed by the current count in
            // brackets.
            return typeof(T).ToTypeString(TypeStringFormats.None) + "[" + Count + "]";
        }

        public Int32 Dim
        {
            get { return Count; }
        }

        public TensorTypes Type
        {
            get { return TensorTypes.EditModeReadOnly; }
        }

        public IEnumerable<Int32> Indexes
        {
            // Count is read when the getter runs, so a sequence taken earlier keeps the old length
            // if the source grows or shrinks afterwards.
            get { return Enumerable.Range(0, Count); }
        }

        /// <summary>
        /// The explicit interface indexer forwards to the base read-only indexer and throws
        /// ArgumentOutOfRangeException outside 0 to Count - 1.
        /// </summary>
        T IKeyValueCollection<Int32, T>.this[Int32 index]
        {
            get { return this[index]; }
        }
    }

    [Serializable]
    internal sealed class ReadOnlyObservableSubCollection<T> : System.Collections.ObjectModel.ReadOnlyObservableCollection<T>, IVector<T>
    {
        /// <summary>
        /// <see cref="#ReferenceEquals(Object,Object)" />
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(Object objA, Object objB)
        {
            return Object.Equals(objA, objB);
        }

        /// <summary>
        /// <see cref="#Equals(Object,Object)" />
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(Object objA, Object objB)
        {
            return Object.ReferenceEquals(objA, objB);
        }

        /// <summary>
        /// ReadOnlyObservableCollection accepts only an ObservableCollection, which is why this
        /// constructor takes that type instead of an IList.
        /// </summary>
        internal ReadOnlyObservableSubCollection(System.Collections.ObjectModel.ObservableCollection<T> list)
            : base(list)
        { }

        public override String ToString()
        {
            return typeof(T).ToTypeString(TypeStringFormats.None) + "[" + Count + "]";
        }

        public Int32 Dim
        {
            get { return Count; }
        }

        public TensorTypes Type
        {
            get { return TensorTypes.EditModeReadOnly; }
        }

        public IEnumerable<Int32> Indexes
        {
            // As in the list wrapper, the range's length is fixed when the getter is called.
            get { return Enumerable.Range(0, Count); }
        }

        T IKeyValueCollection<Int32, T>.this[Int32 index]
        {
            get { return this[index]; }
        }
    }
}
