/*
 * Exposes object-typed getter and setter delegates over a known owner type TClass.
 */
using System;
using PelsaVan.Text;

namespace PelsaVan.Reflection
{
	public interface IDynamicPropertyClass<TClass> : IDynamicProperty
	{
		Func<TClass, object> Get { get; }
		Action<TClass, object> Set { get; }
	}
}
