/*
 * Declares the vector interfaces as integer-keyed key-value collections, with a covariant read
 * form, a contravariant write form, and an invariant read-write form that is also an
 * IDictionary<int, T> and an enumerator.
 */
namespace PelsaVan
{
    using PelsaVan.ComponentModel;
    using System.Collections.Generic;

    public interface IDimension<out T> : IDimension
    {
    }

    public interface IVector<out T> : IKeyValueCollection<int, T>
    {
    }

    public interface IVectorSetter<in T> : IKeyValueSetter<int, T>
    {
    }

    public interface IIOVector<T> : IVector<T>, IVectorSetter<T>, IIOKeyValueCollection<int, T>, IDictionary<int, T>, System.Collections.IEnumerator
    {
        new T this[int index] { get; set; }
    }
}
