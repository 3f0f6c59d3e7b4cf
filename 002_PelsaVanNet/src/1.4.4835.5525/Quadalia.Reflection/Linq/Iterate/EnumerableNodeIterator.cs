using System;
using System.Collections.Generic;

namespace PelsaVan.Linq
{
	internal partial class EnumerableNodeIterator<T>
	{
		private EnumerableNodeIterator(IEnumerable<T> @base, IEnumerator<T> @enum, int index)
			: base(@enum != null ? index : Int32.MaxValue, @enum != null ? @enum.Current : default(T))
		{
			_base = @base;
			_enum = @enum;
		}
	}
}
