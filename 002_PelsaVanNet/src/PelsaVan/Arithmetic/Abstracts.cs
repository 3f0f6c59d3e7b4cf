/*
 * Declares integer index vectors: IIndexes joins the vector, keyed-collection, dimension and
 * synchronization contracts of the component model and exposes a Dictionary<int, int> as its base,
 * and ISelectableIndexes adds per-index selection, swapping of two indexes and lookup by place
 * within the selection.
 */
namespace PelsaVan.Arithmetic
{
    using PelsaVan.ComponentModel;
    using PelsaVan.Numerics;
    using System.Collections;
    using System.Collections.Generic;

    public interface IIndexes : IIOVector<int>, IVector<int>, IVectorSetter<int>, IIOKeyValueCollection<int, int>, IKeyValueCollection<int, int>, IKeyValueSetter<int, int>, IDimension<int>, IKeyCollection<int>, IDimension, IEnumerable<int>, IEnumerable, ISyncCollection, IComposite<IDictionary<int, int>>
    {
        int Rank { get; }
    }

    public interface ISelectableIndexes : IIndexes, IIOVector<int>, IVector<int>, IVectorSetter<int>, IIOKeyValueCollection<int, int>, IKeyValueCollection<int, int>, IKeyValueSetter<int, int>, IDimension<int>, IKeyCollection<int>, IDimension, IEnumerable<int>, IEnumerable, ISyncCollection, IComposite<IDictionary<int, int>>
    {
        bool IsSelected(int i);
        void IsSelected(int i, bool value);
        void Swap(int one, int other);
        int SelectionDim { get; }
        int SelectionIndex(int selectionPlace);
    }
}
