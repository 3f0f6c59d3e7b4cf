/*
 * Provides two NodeIterator<T> implementations: one reads an IList<T> by index, the other walks
 * any IEnumerable<T> through an enumerator obtained after Skip. Both hand the base an initial
 * index and current element, with Int32.MaxValue as the index when the start lies past the end.
 * Copies and restarts build iterators at a given index. For the enumerable version this enumerates
 * the source again from the beginning and skips.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelsaVan.Linq
{
	internal class ListNodeIterator<T> : NodeIterator<T>
	{
		private readonly IList<T> _list;

		public ListNodeIterator(IList<T> list)
			: this(list, 0)
		{
		}

		private ListNodeIterator(IList<T> list, int index)
			: base(index >= 0 && index < list.Count ? index : Int32.MaxValue, list.ElementAtOrDefault(index))
		{
			_list = list;
		}

		protected override NodeIterator<T> StartsAtCurrentCore(int currentIndex)
		{
			return new ListNodeIterator<T>(_list, currentIndex);
		}

		protected override NodeIterator<T> CopyResetedCore(int startIndex)
		{
			var ret = StartsAtCurrentCore(startIndex);
			return ret;
		}

		protected sealed override bool MoveNextCore(int nextIndex, ref T current)
		{
			var ret = Move(nextIndex, ref current);
			return ret;
		}

		protected sealed override bool ResetCore(int startIndex, ref T current)
		{
			var ret = Move(startIndex, ref current);
			return ret;
		}

		/// <summary>
		/// Sets current and returns true only when index is below Count; on false, current is left
		/// unchanged.
		/// </summary>
		private bool Move(int index, ref T current)
		{
			try
			{
				if (index < _list.Count)
				{
					current = _list[index];
					return true;
				}
			}
			catch (Exception)
			{
				//Each this.MoveNext() handle it.
				//index out of range exception or throw exception from NodeIterator<T>
			}
			return false;
		}
	}

	internal class EnumerableNodeIterator<T> : NodeIterator<T>
	{
		private readonly IEnumerable<T> _base;
		private IEnumerator<T> _enum;

		public EnumerableNodeIterator(IEnumerable<T> @base)
			: this(@base, 0)
		{
		}

		private EnumerableNodeIterator(IEnumerable<T> @base, int index)
			: this(@base, ToNext(@base.Skip(index).GetEnumerator()), index)
		{
		}

		private EnumerableNodeIterator(IEnumerable<T> @base, IEnumerator<T> @enum, int index)
			: base(@enum != null ? index : Int32.MaxValue, @enum != null ? @enum.Current : default(T))
		{
			_base = @base;
			_enum = @enum;
		}

		/// <summary>
		/// Advances the enumerator and returns it, or returns null if it is exhausted or already
		/// null; once null, it stays null.
		/// </summary>
		private static IEnumerator<T> ToNext(IEnumerator<T> @enum)
		{
			var ret = @enum == null ? null : (@enum.MoveNext() ? @enum : null);
			return ret;
		}

		protected override NodeIterator<T> StartsAtCurrentCore(int currentIndex)
		{
			return new EnumerableNodeIterator<T>(_base, currentIndex);
		}

		protected override NodeIterator<T> CopyResetedCore(int startIndex)
		{
			var ret = StartsAtCurrentCore(startIndex);
			return ret;
		}

		protected sealed override bool MoveNextCore(int nextIndex, ref T current)
		{
			// nextIndex is not used; the enumerator's own position decides the next element.
			var ret = Move(ref current);
			return ret;
		}

		protected sealed override bool ResetCore(int startIndex, ref T current)
		{
			// A reset creates a fresh enumerator over the source, so the source is enumerated
			// again.
			_enum = _base.Skip(startIndex).GetEnumerator();
			var ret = Move(ref current);
			return ret;
		}

		private bool Move(ref T current)
		{
			_enum = ToNext(_enum);
			if (_enum != null)
				current = _enum.Current;
			return _enum != null;
		}
	}
}
