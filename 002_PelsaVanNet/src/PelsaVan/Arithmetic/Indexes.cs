/*
 * Two index counters used as signed index tuples. SignalIndexes counts through every tuple of Dim
 * digits, each in [0, Rank), like an odometer with digit 0 changing fastest, and can report the
 * permutation sign of its digits. SignalSelectableIndexes holds an arrangement of 0..Dim-1, lets
 * callers mark a subset of positions as selected, and walks every rearrangement of the values at
 * those positions by single swaps, flipping its sign on each swap. Both follow a
 * Reset-then-MoveNext protocol in which the first MoveNext after Reset returns true without
 * moving. Both also appear as a dictionary from position to value whose add, remove and clear
 * members throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelsaVan.ComponentModel;
using PelsaVan.Numerics;

namespace PelsaVan.Arithmetic
{
    /// <summary>
    /// Odometer over Dim digits. For dim 2 and rank 2 the visits are (0,0), (1,0), (0,1), (1,1),
    /// after which MoveNext returns false.
    /// </summary>
    public class SignalIndexes : PelsaVanCore.NonElement, IIndexes
    {
        /// <summary>
        /// True right after construction or Reset, so the next MoveNext reports the starting
        /// all-zero tuple instead of advancing past it.
        /// </summary>
        bool _reseted;
        readonly int _rank;
        readonly int[] _indexes;

        /// <summary>
        /// A negative rank means the rank equals dim, so SignalIndexes(3) counts 3^3 = 27 tuples. A
        /// dim of zero gives a single empty tuple.
        /// </summary>
        public SignalIndexes(int dim, int rank = -1)
        {
            Checker.ArgumentTrue(dim >= 0);

            _rank = rank < 0 ? dim : rank;
            _indexes = new int[dim];
            _reseted = true;
        }

        /// <summary>
        /// Zeroes every digit and rearms the first-call flag, so a new pass starts at the all-zero
        /// tuple.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < _indexes.Length; i++)
            {
                _indexes[i] = 0;
            }

            _reseted = true;
        }

        /// <summary>
        /// Skips the rest of the combinations of the digits below i by zeroing them and advancing
        /// digit i with carry. With rank 2, MoveNext(1) from (1,0,0) gives (0,1,0). Unlike
        /// MoveNext(), it ignores the first-call flag.
        /// </summary>
        public bool MoveNext(int i)
        {
            Checker.ArgumentInnerRange(int.MaxValue, i, 1);

            if (i >= Dim)
            {
                return false;
            }

            // The carry in MoveNextIndex also passes through here, so the digit that overflowed is
            // zeroed along with those below it.
            for (int j = 0; j < i; j++)
            {
                _indexes[j] = 0;
            }

            return MoveNextIndex(i);
        }

        public bool MoveNext()
        {
            if (_reseted)
            {
                _reseted = false;
                return true;
            }

            return MoveNextIndex(0);
        }

        /// <summary>
        /// Increments digit i. On overflow it wraps that digit to zero and carries into the next
        /// digit through MoveNext(i + 1). When the carry runs off the last digit, all digits are
        /// back at zero and false is returned, e.g. rank 2 from (1,1) gives (0,0) and false.
        /// </summary>
        public bool MoveNextIndex(int i)
        {
            if (i >= Dim)
            {
                return false;
            }

            if (++_indexes[i] >= _rank)
            {
                _indexes[i] = 0;
                return MoveNext(i + 1);
            }

            return true;
        }

        /// <summary>
        /// permutation
        /// </summary>
        public int Sign => CalSign(_indexes.ToArray());

        public int Dim => _indexes.Length;
        public int Rank => _rank;
        public TensorTypes Type => TensorTypes.Vector;
        /// <summary>
        /// Reading is unchecked. Writing validates the value against the rank and the position
        /// against Dim through Checker before storing.
        /// </summary>
        public int this[int index]
        {
            get => _indexes[index];
            set
            {
                Checker.ArgumentInnerRange(_rank, value, 1);
                Checker.ArgumentInnerRange(Dim, index, 1);

                _indexes[index] = value;
            }
        }


        /// <summary>
        /// Returns +1 or -1 for the parity of a permutation of 0..n-1. It returns 0 for null, for
        /// any entry outside [0, n) or for a repeated entry. Sign passes a copy because
        /// CalSignChecked rearranges the array in place.
        /// </summary>
        public static int CalSign(int[] indexArray)
        {
            if (indexArray == null)
            {
                return 0; // is not array
            }

            for (int i = 0; i < indexArray.Length; i++)
            {
                if (indexArray[i] < 0 || indexArray.Length <= indexArray[i])
                {
                    return 0; // out of index range
                }
            }

            return CalSignChecked(indexArray);
        }

        /// <summary>
        /// Cycle-sorts the array in place, moving each value to the slot equal to it and flipping
        /// the sign once per swap, so the result is the parity of the swap count. For [1,0,2], one
        /// swap gives [0,1,2] and -1. For [2,0,1], two swaps give +1.
        /// </summary>
        private static int CalSignChecked(int[] indexArray)
        {
            int sign = 1;
            int length = indexArray.Length;
            for (int i = 0; i < length; i++)
            {
                for (int j = indexArray[i]; j != i; j = indexArray[i])
                {
                    // Slot j already holds j, so the value j occurs twice and the array is not a
                    // permutation, e.g. [0,0] returns 0.
                    if (j == indexArray[j])
                    {
                        return 0; // is not arrangement
                    }

                    sign = -sign;
                    indexArray[i] = indexArray[j];
                    indexArray[j] = j;
                }
            }

            return sign;
        }

        /// <summary>
        /// Dim and rank joined by a colon, e.g. "3:2".
        /// </summary>
        public override string ToString()
        {
            return Dim + ":" + _rank;
        }

        #region IIndexes Members

        /// <summary>
        /// The dictionary keys are positions 0..Dim-1, independent of the current digits.
        /// </summary>
        public IEnumerable<int> Indexes => Enumerable.Range(0, Dim);

        #endregion

        #region ISynchronizable Members

        public virtual bool IsSynchronized => false;

        [NonSerialized]
        object _sync_root;
        /// <summary>
        /// The lock on this makes concurrent first reads share one lazily created object, which is
        /// excluded from serialization.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                lock (this)
                {
                    if (_sync_root == null)
                    {
                        _sync_root = new object();
                    }

                    return _sync_root;
                }
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<int,int>> Members

        int ICollection<KeyValuePair<int, int>>.Count => Dim;

        bool ICollection<KeyValuePair<int, int>>.IsReadOnly => false;

        public IEnumerator<int> GetEnumerator()
        {
            return _indexes.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IComposite Members

        IDictionary<int, int> IComposite<IDictionary<int, int>>.Base => this;

        #endregion

        #region IEnumerator Members

        /// <summary>
        /// The current item is the counter itself, so its indexer shows the tuple at the present
        /// step.
        /// </summary>
        object IEnumerator.Current => this;

        #endregion

        #region IDictionary Members

        /// <summary>
        /// Keys and Values are snapshots built with ToArray, so they do not follow later moves.
        /// </summary>
        ICollection<int> IDictionary<int, int>.Keys => Indexes.ToArray();

        ICollection<int> IDictionary<int, int>.Values => Indexes.Select(i => this[i]).ToArray();

        bool IDictionary<int, int>.ContainsKey(int key)
        {
            return 0 <= key && key < Dim;
        }

        /// <summary>
        /// A position outside [0, Dim) yields false and value -1.
        /// </summary>
        bool IDictionary<int, int>.TryGetValue(int key, out int value)
        {
            if (this.ReturnAs<IDictionary<int, int>>().ContainsKey(key))
            {
                value = _indexes[key];
                return true;
            }
            else
            {
                value = -1;
                return false;
            }
        }

        bool ICollection<KeyValuePair<int, int>>.Contains(KeyValuePair<int, int> item)
        {
            return this.ReturnAs<IDictionary<int, int>>().ContainsKey(item.Key)
                && (this[item.Key] == item.Value);
        }

        /// <summary>
        /// Writes at most Dim pairs starting at arrayIndex. Target slots below zero are skipped but
        /// still counted.
        /// </summary>
        void ICollection<KeyValuePair<int, int>>.CopyTo(KeyValuePair<int, int>[] array, int arrayIndex)
        {
            int count = arrayIndex;

            foreach (KeyValuePair<int, int> item in this.ReturnAs<IDictionary<int, int>>())
            {
                if (count - arrayIndex >= Dim)
                {
                    return;
                }

                if (count >= 0)
                {
                    array[count] = item;
                }

                ++count;
            }
        }

        IEnumerator<KeyValuePair<int, int>> IEnumerable<KeyValuePair<int, int>>.GetEnumerator()
        {
            return Indexes.ZipValue(i => this[i]).GetEnumerator();
        }


        /// <summary>
        /// The set of positions is fixed by Dim, so members that add, remove or clear entries
        /// throw.
        /// </summary>
        void ICollection<KeyValuePair<int, int>>.Clear() { throw Checker.NotSupported(); }
        bool IDictionary<int, int>.Remove(int key) { throw Checker.NotSupported(); }
        void IDictionary<int, int>.Add(int key, int value) { throw Checker.NotSupported(); }
        void ICollection<KeyValuePair<int, int>>.Add(KeyValuePair<int, int> item) { throw Checker.NotSupported(); }
        bool ICollection<KeyValuePair<int, int>>.Remove(KeyValuePair<int, int> item) { throw Checker.NotSupported(); }
        #endregion
    }

    /// <summary>
    /// Holds an arrangement of 0..Dim-1 with its sign, and enumerates every arrangement of the
    /// values at the selected positions while unselected positions keep their values.
    /// </summary>
    public class SignalSelectableIndexes : PelsaVanCore.NonElement, ISelectableIndexes
    {
        #region fields
        readonly int[] _indexes;

        // index moving stuff
        bool _reseted;

        // signal stuff
        int _sign;
        /// <summary>
        /// Set whenever the selection or the arrangement changes. The next Reset or ResetCheck then
        /// rebuilds _selected_i and _selection_dim.
        /// </summary>
        bool _selection_changed;
        /// <summary>
        /// Highest level of the swap tree whose swap is applied. Reset sets it to _selection_dim -
        /// 1, and -1 means the walk is finished or was invalidated by a change.
        /// </summary>
        int _swap_level;
        int _selection_dim;
        /// <summary>
        /// For each level k, the selected slot in [k, _selection_dim - 1] whose value is swapped
        /// into slot k. A value of k itself means no swap.
        /// </summary>
        readonly int[] _swap_set;
        /// <summary>
        /// Maps selected slot numbers to positions: selected positions come first in ascending
        /// order, and unselected ones are placed after them from the end backwards.
        /// </summary>
        readonly int[] _selected_i;
        readonly bool[] _selected_check;
        #endregion

        #region constructors
        /// <summary>
        /// Deep copy of the arrangement, selection and walk state, so the copy can continue the
        /// walk on its own. The sync root is not copied.
        /// </summary>
        public SignalSelectableIndexes(SignalSelectableIndexes selection)
        {
            _indexes = selection._indexes.ToArray();

            _reseted = selection._reseted;

            _sign = selection._sign;
            _selection_changed = selection._selection_changed;
            _swap_level = selection._swap_level;
            _selection_dim = selection._selection_dim;
            _swap_set = selection._swap_set.ToArray();
            _selected_i = selection._selected_i.ToArray();
            _selected_check = selection._selected_check.ToArray();
        }
        public SignalSelectableIndexes(int dim)
        {
            // index array
            _indexes = new int[dim];

            // signal stuff
            _swap_set = new int[dim];
            _selected_i = new int[dim];
            _selected_check = new bool[dim];

            Initialize();
        }

        #endregion

        #region ISelectableIndexes
        #region core
        /// <summary>
        /// Restores the identity arrangement with sign 1, selects every position and resets.
        /// </summary>
        public void Initialize()
        {
            for (int i = 0; i < _indexes.Length; i++)
            {
                _indexes[i] = i;

                _selected_i[i] = i;
                _selected_check[i] = true;
            }
            _sign = 1;
            _selection_changed = true;

            Reset();
        }

        /// <summary>
        /// Rebuilds the selection map only when flagged, but always clears the swap partners, so
        /// the current arrangement becomes the first one visited. For dim 4 with positions 1 and 3
        /// unselected, _selected_i becomes [0, 2, 3, 1] and _selection_dim becomes 2.
        /// </summary>
        public void Reset()
        {
            if (_selection_changed)
            {
                int selection_unused_index = _indexes.Length - 1;
                _selection_dim = 0;

                for (int i = 0; i < _indexes.Length; i++)
                {
                    _swap_set[i] = i; // reset swap set

                    if (_selected_check[i])
                    {
                        _selected_i[_selection_dim] = i;
                        ++_selection_dim;
                    }
                    else
                    {
                        _selected_i[selection_unused_index] = i;
                        --selection_unused_index;
                    }
                }

                _selection_changed = false;
            }
            else
            {
                for (int i = 0; i < _indexes.Length; i++)
                {
                    _swap_set[i] = i; // reset swap set
                }
            }

            // Starting at the top level means every level counts as applied with a no-op swap,
            // which matches the cleared _swap_set.
            _swap_level = _selection_dim - 1;
            _reseted = true;
        }

        /// <summary>
        /// Readers call this so a pending selection change is applied before they use _selected_i
        /// or _selection_dim. It also restarts any walk in progress.
        /// </summary>
        private void ResetCheck()
        {
            if (_selection_changed)
            {
                Reset();
            }
        }

        public int Sign => _sign;

        public int Dim => _indexes.Length;
        public int Rank => Dim;
        public TensorTypes Type => TensorTypes.Vector;

        /// <summary>
        /// Setting moves the given value to the given position by swapping it with the position
        /// that holds it. This keeps the arrangement a permutation and flips the sign. A value that
        /// is not present, or is already at that position, changes nothing.
        /// </summary>
        public int this[int index]
        {
            get => _indexes[index];
            set
            {
                Checker.ArgumentInnerRange(Dim, index, 1);

                for (int i = 0; i < _indexes.Length; i++)
                {
                    if (_indexes[i] == value)
                    {
                        Swap(index, i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Positions out of range or equal to each other are ignored silently.
        /// </summary>
        public void Swap(int one, int other)
        {
            if (0 <= one && one < Dim && 0 <= other && other < Dim && one != other)
            {
                _selection_changed = true;
                // Ends the walk, since the swap record no longer matches the arrangement.
                _swap_level = -1;

                TypeInference.Swap(ref _indexes[one], ref _indexes[other]);
                _sign = -_sign;
            }
        }

        /// <summary>
        /// Sorting is not tracked swap by swap, so the sign is recomputed from scratch with CalSign
        /// on a copy.
        /// </summary>
        public void Sort(Comparison<int> comparison)
        {
            _selection_changed = true;
            _swap_level = -1;

            _indexes.Sort(comparison);
            _sign = SignalIndexes.CalSign(_indexes.ToArray());
        }

        /// <summary>
        /// Permutes array in place so that array[i] takes the old array[_indexes[i]], following
        /// each cycle once. For _indexes [1,2,0], [a,b,c] becomes [b,c,a]. Nothing happens when
        /// array is null or shorter than Dim, and only the first Dim items are touched.
        /// </summary>
        public void Order<T>(T[] array)
        {
            if (array == null || array.Length < Dim)
            {
                return;
            }

            for (int i = 0; i < _indexes.Length; i++)
            {
                if (_indexes[i] >= 0)
                {
                    T temp = array[_indexes[i]];
                    int next = _indexes[i];

                    // Complementing marks a position as visited, since ~x is negative for any x >=
                    // 0. The check above relies on all entries being non-negative at the start.
                    _indexes[i] = ~_indexes[i];

                    while (next != i)
                    {
                        int temp_i = next;

                        array[next] = array[_indexes[next]];
                        next = _indexes[next];

                        _indexes[temp_i] = ~_indexes[temp_i];
                    }

                    array[next] = temp;
                }
            }

            // Undoes the marks so _indexes is left as it was.
            for (int i = 0; i < _indexes.Length; i++)
            {
                _indexes[i] = ~_indexes[i];
            }
        }

        public delegate void OrderedSignal(int sign);
        public delegate bool OrderedIndexes(int counter, int index);

        /// <summary>
        /// Visits the arrangements of the selected slots, calling orderIndex for slot 0, 1, ...
        /// with the value there until it returns false. A false at slot i prunes every remaining
        /// arrangement that shares slots 0..i, because slot k's value is fixed by swap level k and
        /// lower levels change slowest.
        /// </summary>
        public void ForEachOrder(OrderedIndexes orderIndex, OrderedSignal afterIndexInvoke)
        {
            Checker.ArgumentNotNull(orderIndex);
            Checker.ArgumentNotNull(afterIndexInvoke);

            Reset();

            bool moved = MoveNext();

            while (moved)
            {
                int level = -1;
                for (int i = 0; i < _selection_dim; i++)
                {
                    if (!orderIndex(i, _indexes[_selected_i[i]]))
                    {
                        level = i;
                        break;
                    }
                }

                // Called for every visited arrangement, rejected ones included, with the sign at
                // that point.
                afterIndexInvoke(_sign);

                if (level < 0)
                {
                    moved = MoveNext();
                }
                else
                {
                    // Moves slot level to its next value and restarts all higher slots.
                    moved = MoveNext(level);
                }
            }
        }
        #endregion

        #region Selection
        public bool IsSelected(int i)
        {
            ResetCheck();
            return _selected_check[i];
        }

        /// <summary>
        /// Only a real change of the flag marks the selection as changed. The change stops any
        /// running walk at once, but the rebuild waits for ResetCheck or Reset.
        /// </summary>
        public void IsSelected(int i, bool value)
        {
            _selection_changed |= _selected_check[i] ^ value;

            if (_selection_changed)
            {
                _swap_level = -1;
            }
            _selected_check[i] = value;
        }

        public int SelectionDim
        {
            get
            {
                ResetCheck();
                return _selection_dim;
            }
        }

        /// <summary>
        /// Value at the selectionI-th selected position.
        /// </summary>
        public int SelectionIndex(int selectionI)
        {
            ResetCheck();
            return _indexes[_selected_i[selectionI]];
        }
        #endregion

        #region next
        /// <summary>
        /// Like MoveNext(), but first unwinds every level above i, so the next arrangement has a
        /// different value in selected slot i. The first call after Reset still returns true
        /// without moving.
        /// </summary>
        public bool MoveNext(int i)
        {
            Checker.ArgumentInnerRange(_selection_dim, i, 1);

            if (_reseted)
            {
                _reseted = false;
                return true;
            }

            // With one or no selected slot there is only the starting arrangement. A negative
            // level means the walk ended or was invalidated.
            if (_swap_level < 0 || _selection_dim <= 1)
            {
                return false;
            }

            _SwapRemove(i);

            if (_swap_level < 0)
            {
                return false;
            }

            _SwapAdd();

            return true;
        }

        /// <summary>
        /// Next arrangement of the selected slots. For three selected slots holding 0,1,2 the order
        /// is [0,1,2], [0,2,1], [1,0,2], [1,2,0], [2,1,0], [2,0,1], then false. The sign stays
        /// correct because it flips once per real swap.
        /// </summary>
        public bool MoveNext()
        {
            if (_reseted)
            {
                _reseted = false;
                return true;
            }

            if (_swap_level < 0 || _selection_dim <= 1)
            {
                return false;
            }

            _SwapRemove();

            if (_swap_level < 0)
            {
                return false;
            }

            _SwapAdd();

            return true;
        }
        #endregion

        #region swap method
        /// <summary>
        /// Swaps the values at two selected slots, mapped through _selected_i, and flips the sign.
        /// Equal slots leave both untouched.
        /// </summary>
        private void _Swap(int one, int other)
        {
            if (one == other)
            {
                return;
            }

            TypeInference.Swap(ref _indexes[_selected_i[one]], ref _indexes[_selected_i[other]]);
            _sign = -_sign;
        }

        /// <summary>
        /// Reapplies the swaps from the current level up to the top. Levels above the one that
        /// advanced hold no-op partners.
        /// </summary>
        private void _SwapAdd()
        {
            int maxswaplevel = _selection_dim - 1;

            while (_swap_level < maxswaplevel)
            {
                _Swap(_swap_level, _swap_set[_swap_level]);
                ++_swap_level;
            }
        }

        /// <summary>
        /// Walks down from the top level, undoing each level's swap. The first level whose partner
        /// can still grow takes the next partner, and exhausted levels are reset to no swap on the
        /// way down.
        /// </summary>
        private void _SwapRemove()
        {
            while (true)
            {
                --_swap_level;
                _Swap(_swap_level, _swap_set[_swap_level]);

                if (_swap_set[_swap_level] < _selection_dim - 1)
                {
                    ++_swap_set[_swap_level];
                    break;
                }
                else if (_swap_level <= 0)
                {
                    // Level 0 is exhausted too, so every swap has been undone. The arrangement and
                    // sign are back to their state at Reset, and the walk ends.
                    _swap_level = -1;
                    break;
                }
                else
                {
                    _swap_set[_swap_level] = _swap_level;
                }
            }
        }
        /// <summary>
        /// Undoes and clears the levels above level, so the following _SwapRemove step advances
        /// level itself.
        /// </summary>
        private void _SwapRemove(int level)
        {
            ++level;
            while (level < _swap_level)
            {
                --_swap_level;
                _Swap(_swap_level, _swap_set[_swap_level]);
                _swap_set[_swap_level] = _swap_level;
            }

            _SwapRemove();
        }
        #endregion

        #endregion

        #region overrides
        /// <summary>
        /// Dim with the selection count in parentheses, e.g. "4(2)". Reading SelectionDim may run
        /// Reset when the selection changed.
        /// </summary>
        public override string ToString()
        {
            string rtn = Dim + "(" + SelectionDim + ")";
            return rtn;
        }

        #endregion

        #region IIndexes

        /// <summary>
        /// Selected positions in ascending order, read straight from the flags without ResetCheck.
        /// </summary>
        public IEnumerable<int> Indexes => _selected_check
                .Select((c, i) => c ? i : -1)
                .Where(i => i >= 0);

        #endregion

        #region ISynchronizable Members

        public virtual bool IsSynchronized => false;

        [NonSerialized]
        object _sync_root;
        public object SyncRoot
        {
            get
            {
                lock (this)
                {
                    if (_sync_root == null)
                    {
                        _sync_root = new object();
                    }

                    return _sync_root;
                }
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<int,int>> Members

        /// <summary>
        /// Counts only the selected positions, while the int enumerator below yields the values at
        /// all Dim positions.
        /// </summary>
        int ICollection<KeyValuePair<int, int>>.Count => SelectionDim;

        bool ICollection<KeyValuePair<int, int>>.IsReadOnly => false;

        public IEnumerator<int> GetEnumerator()
        {
            return _indexes.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IComposite Members

        IDictionary<int, int> IComposite<IDictionary<int, int>>.Base => this;

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current => this;

        #endregion

        #region IDictionary Members

        ICollection<int> IDictionary<int, int>.Keys => Indexes.ToArray();

        ICollection<int> IDictionary<int, int>.Values => Indexes.Select(i => this[i]).ToArray();

        /// <summary>
        /// Calls IsSelected, so a pending selection change triggers Reset.
        /// </summary>
        bool IDictionary<int, int>.ContainsKey(int key)
        {
            return 0 <= key && key < Dim && IsSelected(key);
        }

        bool IDictionary<int, int>.TryGetValue(int key, out int value)
        {
            if (this.ReturnAs<IDictionary<int, int>>().ContainsKey(key))
            {
                value = _indexes[key];
                return true;
            }
            else
            {
                value = -1;
                return false;
            }
        }

        bool ICollection<KeyValuePair<int, int>>.Contains(KeyValuePair<int, int> item)
        {
            return this.ReturnAs<IDictionary<int, int>>().ContainsKey(item.Key)
                && (this[item.Key] == item.Value);
        }

        void ICollection<KeyValuePair<int, int>>.CopyTo(KeyValuePair<int, int>[] array, int arrayIndex)
        {
            int count = arrayIndex;

            foreach (KeyValuePair<int, int> item in this.ReturnAs<IDictionary<int, int>>())
            {
                if (count - arrayIndex >= Dim)
                {
                    return;
                }

                if (count >= 0)
                {
                    array[count] = item;
                }

                ++count;
            }
        }

        IEnumerator<KeyValuePair<int, int>> IEnumerable<KeyValuePair<int, int>>.GetEnumerator()
        {
            return Indexes.ZipValue(i => this[i]).GetEnumerator();
        }


        void ICollection<KeyValuePair<int, int>>.Clear() { throw Checker.NotSupported(); }
        bool IDictionary<int, int>.Remove(int key) { throw Checker.NotSupported(); }
        void IDictionary<int, int>.Add(int key, int value) { throw Checker.NotSupported(); }
        void ICollection<KeyValuePair<int, int>>.Add(KeyValuePair<int, int> item) { throw Checker.NotSupported(); }
        bool ICollection<KeyValuePair<int, int>>.Remove(KeyValuePair<int, int> item) { throw Checker.NotSupported(); }
        #endregion
    }
}
