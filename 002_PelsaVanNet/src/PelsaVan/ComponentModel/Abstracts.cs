/*
 * Declares the component-model contracts that the keyed collections are built from: separate
 * read-only and write-only indexers joined into a read-write one, key enumeration, synchronization
 * access, access to a wrapped base object, and an update step with a deep option plus a fix step.
 */
namespace PelsaVan.ComponentModel
{
    using System.Collections.Generic;

    public interface IComposite<out T>
    {
        T Base { get; }
    }

    public interface IKeyValueSetter<TKey, in T> : IKeyCollection<TKey>, IDimension, System.Collections.IEnumerable, ISyncCollection
    {
        T this[TKey index] { set; }
    }

    public interface IKeyValueCollection<TKey, out T> : IKeyCollection<TKey>, IDimension<T>, IDimension, IEnumerable<T>, System.Collections.IEnumerable
    {
        T this[TKey index] { get; }
    }

    public interface IIOKeyValueCollection<TKey, T> : IKeyValueCollection<TKey, T>, IDimension<T>, IEnumerable<T>, IKeyValueSetter<TKey, T>, IKeyCollection<TKey>, IDimension, System.Collections.IEnumerable, ISyncCollection, IComposite<IDictionary<TKey, T>>
    {
        /// <summary>
        /// Redeclared with new so the getter from IKeyValueCollection and the setter from
        /// IKeyValueSetter meet in one read-write indexer, instead of two inherited indexers that
        /// would make this[...] ambiguous.
        /// </summary>
        new T this[TKey index] { get; set; }
    }

    public interface IKeyCollection<out TKey> : IDimension, System.Collections.IEnumerable
    {
        IEnumerable<TKey> Indexes { get; }
    }

    public interface ISyncCollection
    {
        bool IsSynchronized { get; }
        object SyncRoot { get; }
    }

    public interface IUpdatable
    {
        int Update(bool deep);
        void Fix();
    }
}
