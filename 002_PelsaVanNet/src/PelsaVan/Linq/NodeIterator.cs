using PelsaVan.ComponentModel;
using PelsaVan.Text;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PelsaVan.Linq {
	/// <summary> Node iterator. </summary>
	/// <typeparam name="T"> Generic type parameter. </typeparam>
	public abstract class NodeIterator<T> : PelsaVanCore.NonElement, IEnumerator<T> {
		/// <summary> The index. </summary>
		readonly int _start_index;
		/// <summary> Zero-based index of s. </summary>
		int _index;
		/// <summary> Gets the zero-based index of this instance. </summary>
		/// <value> The index. </value>
		public int Index { get { return _index; } }
		/// <summary> The current. </summary>
		T _current = default(T);
		/// <summary> Gets the current. </summary>
		/// <value> The current. </value>
		public T Current { get { return _current; } }
		/// <summary> Gets the current. </summary>
		/// <value> The current. </value>
		object IEnumerator.Current => Current;
		/// <summary>
		/// start is both the first index and the index Reset returns to. Int32.MaxValue marks an
		/// iterator with no current item.
		/// </summary>
		protected NodeIterator(int start, T current) {
			_start_index = start; _index = start; _current = current;
		}

		/// <summary> Enumerates the items after the current one. </summary>
		/// <returns> An IEnumerable&lt;T&gt; </returns>
		public IEnumerable<T> AfterAllItems() {
			// Works on a copy, so this iterator keeps its position. The copy's first MoveNext
			// steps past the current item, which is therefore not yielded.
			var copy = StartsAtCurrent();
			while (copy.MoveNext()) {
				yield return copy.Current;
			}
		}

		/// <summary> Starts at current. </summary>
		/// <returns> A NodeIterator&lt;T&gt; </returns>
		public NodeIterator<T> StartsAtCurrent() { return StartsAtCurrentCore(Index); }
		protected abstract NodeIterator<T> StartsAtCurrentCore(int currentIndex);

		/// <summary> Copy reseted. </summary>
		/// <returns> A NodeIterator&lt;T&gt; </returns>
		public NodeIterator<T> CopyReseted() { return CopyResetedCore(_start_index); }
		protected abstract NodeIterator<T> CopyResetedCore(int startIndex);

		/// <summary> Move next. </summary>
		/// <returns> true if it succeeds, false if it fails. </returns>
		public bool MoveNext() {
			// The int.MaxValue guard keeps _index + 1 from overflowing, and it keeps an exhausted
			// iterator exhausted without calling MoveNextCore again.
			if (_index < int.MaxValue && MoveNextCore(_index + 1, ref _current)) {
				_index++;
				return true;
			} else {
				// A failed move clears the current item and parks the index at int.MaxValue.
				_current = default(T); _index = int.MaxValue;
				return false;
			}
		}
		protected abstract bool MoveNextCore(int nextIndex, ref T current);

		/// <summary> Resets this object. </summary>
		/// <returns> true if it succeeds, false if it fails. </returns>
		public bool Reset() {
			// Reset goes back to the start index given at construction, which need not be zero.
			if (ResetCore(_start_index, ref _current)) {
				_index = _start_index;
				return true;
			} else {
				_current = default(T); _index = int.MaxValue;
				return false;
			}
		}
		protected abstract bool ResetCore(int startIndex, ref T current);
		void IEnumerator.Reset() { Reset(); }

		/// <summary> Dispose method. </summary>
		public virtual void Dispose() { }

		#region ToString Method

		/// <summary>Return a string that represents the current object. </summary>
		/// <returns> A string that represents the current object. </returns>
		public override string ToString() {
			return (Index != int.MaxValue).ToStringValid(TypeInference.Array((object)Index, (object)Current), ":", "[]");
		}

		#endregion ToString Method
	}
}
