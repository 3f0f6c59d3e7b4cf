/*
 * Walks a LinkedList<T> from a start node along Next links and keeps the start node so resets and
 * reset copies can return to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelsaVan.Linq
{
	internal class LinkListNodeIterator<T> : NodeIterator<T>
	{
		private readonly LinkedListNode<T> _start_node;
		private LinkedListNode<T> _current_node;

		public LinkListNodeIterator(LinkedList<T> list)
			: this(list.First)
		{
		}

		public LinkListNodeIterator(LinkedListNode<T> startNode)
			: this(startNode, 0)
		{
		}

		private LinkListNodeIterator(LinkedListNode<T> node, int index)
			: base(node != null ? index : Int32.MaxValue, node != null ? node.Value : default(T))
		{
			_start_node = node;
			_current_node = node;
		}

		protected override NodeIterator<T> StartsAtCurrentCore(int currentIndex)
		{
			// This copy starts from the current node, while CopyResetedCore starts from the
			// remembered start node.
			return new LinkListNodeIterator<T>(_current_node, currentIndex);
		}

		protected override NodeIterator<T> CopyResetedCore(int startIndex)
		{
			return new LinkListNodeIterator<T>(_start_node, startIndex);
		}

		protected sealed override bool MoveNextCore(int nextIndex, ref T current)
		{
			// Once past the last node, _current_node stays null, and every further move returns
			// false.
			if (_current_node != null)
				_current_node = _current_node.Next;

			var ret = Moved(ref current);
			return ret;
		}

		protected sealed override bool ResetCore(int startIndex, ref T current)
		{
			_current_node = _start_node;

			var ret = Moved(ref current);
			return ret;
		}

		private bool Moved(ref T current)
		{
			if (_current_node != null)
				current = _current_node.Value;

			return _current_node != null;
		}
	}
}
