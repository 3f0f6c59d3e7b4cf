using System.Collections.Generic;

namespace PelsaVan.Linq {
	/// <summary> NodeIterator factory. </summary>
	public static class NodeIteratorExtensions {
		/// <summary> Gets a node iterator that stands on the first item of the sequence. </summary>
		/// <typeparam name="T"> Generic type parameter. </typeparam>
		/// <param name="items"> The items to act on. </param>
		/// <returns> A NodeIterator&lt;T&gt; </returns>
		public static NodeIterator<T> GetNodeIterator<T>(this IEnumerable<T> items) {
			// LinkedList<T> does not implement IList<T>, so both checks are needed. Any other
			// sequence falls back to the enumerator-based iterator.
			var list = items as IList<T>;
			if (list != null) { return new ListNodeIterator<T>(list); }
			var linkedList = items as LinkedList<T>;
			if (linkedList != null) { return new LinkListNodeIterator<T>(linkedList); }
			return new EnumerableNodeIterator<T>(items);
		}
	}
}
