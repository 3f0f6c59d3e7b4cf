/*
 * Typed variant of IProperty whose new Get and Set hide the object-typed delegates.
 */
using System;
using PelsaVan.Text;

namespace PelsaVan.Reflection
{
	public interface IProperty<T> : IProperty
	{
		new Func<T> Get { get; }
		new Action<T> Set { get; }
	}
}
