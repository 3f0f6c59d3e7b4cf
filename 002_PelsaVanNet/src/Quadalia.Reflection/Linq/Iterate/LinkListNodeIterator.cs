using System;
using System.Collections.Generic;

namespace PelsaVan.Linq
{
	internal partial class LinkListNodeIterator<T>
	{
		private LinkListNodeIterator(LinkedListNode<T> node, int index)
			: base(node != null ? index : Int32.MaxValue, node != null ? node.Value : default(T))
		{
			_start_node = node;
			_current_node = node;
		}
	}
}
