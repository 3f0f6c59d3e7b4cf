/*
 * Fixes only the value type T and keeps the owner as object; new Get and Set hide the untyped
 * ones.
 */
using System;
using PelsaVan.Text;

namespace PelsaVan.Reflection
{
	public interface IDynamicProperty<T> : IDynamicProperty
	{
		new Func<object, T> Get { get; }
		new Action<object, T> Set { get; }
	}
}
