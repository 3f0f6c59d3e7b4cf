/*
 * Property access through a parameterless getter and a one-argument setter, with reflection
 * metadata and a setter-presence flag.
 */
using System;
using System.Reflection;
using PelsaVan.Text;

namespace PelsaVan.Reflection
{
	public interface IProperty
	{
		Func<object> Get { get; }
		Action<object> Set { get; }
		PropertyInfo Info { get; }
		bool HasSetter { get; }
	}
}
