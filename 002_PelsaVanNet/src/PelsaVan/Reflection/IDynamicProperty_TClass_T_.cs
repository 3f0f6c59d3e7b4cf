/*
 * Fixes both owner type TClass and value type T; the new Get and Set hide the object-typed
 * delegates inherited from both bases.
 */
using System;
using PelsaVan.Text;

namespace PelsaVan.Reflection
{
	public interface IDynamicProperty<TClass, T> : IDynamicPropertyClass<TClass>, IDynamicProperty<T>, IDynamicProperty
	{
		new Func<TClass, T> Get { get; }
		new Action<TClass, T> Set { get; }
	}
}
