/*
 * Represents a generic type parameter built in code, on top of ClrCodeType. One constructor copies
 * the name, base type, constraints and attributes from an existing generic parameter and keeps its
 * position and owner. The other builds a free-standing parameter with position 0 and no owner, and
 * uses Object as the base when none is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PelsaVan.Reflection
{
	internal class ClrCodeGenericParameter : ClrCodeType
	{
		private readonly GenericParameterAttributes _generic_attributes;
		private readonly Int32 _position;

		public ClrCodeGenericParameter(Type genericParameter, Int32 position, ClrCodeTypeCore owner)
			: base(
				genericParameter.Name,
				String.Empty,
				TypeAttributes.Public,
				genericParameter.BaseType,
				genericParameter.GetGenericParameterConstraints(),
				null,
				owner)
		{
			this._generic_attributes = genericParameter.GenericParameterAttributes;
			this._position = position;
		}
		public ClrCodeGenericParameter(String name, GenericParameterAttributes attributes, Type @base, IEnumerable<Type> @interface)
			: base(name, String.Empty, TypeAttributes.Public, @base ?? typeof(Object), @interface, null, null)
		{
			this._generic_attributes = attributes;
			this._position = 0;
		}
		public override Boolean IsGenericParameter { get { return true; } }
		public override Int32 GenericParameterPosition { get { return this._position; } }
		public override GenericParameterAttributes GenericParameterAttributes { get { return this._generic_attributes; } }
		public override Type[] GetGenericParameterConstraints()
		{
			var @base = this.BaseType;
			// Object and ValueType are never reported as constraints. For example, base ValueType
			// with interface IComparable gives [IComparable], while base Stream gives [Stream]
			// followed by whatever GetInterfaces returns.
			return (@base == typeof(Object) || @base == typeof(ValueType) ? Type.EmptyTypes : new[] { @base })
				.Concat(this.GetInterfaces())
				.ToArray();
		}
	}
}
