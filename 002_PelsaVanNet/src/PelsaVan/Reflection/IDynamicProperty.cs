/*
 * Describes a property reached through untyped get and set delegates, along with its PropertyInfo
 * and whether it has a setter.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;


namespace PelsaVan.Reflection
{
	#region DynamicProperty interfaces
    public interface IDynamicProperty
	{
		Func<Object, Object> Get { get; }
		Action<Object, Object> Set { get; }

		PropertyInfo Info { get; }
		bool HasSetter { get; }
	}
    #endregion
}
