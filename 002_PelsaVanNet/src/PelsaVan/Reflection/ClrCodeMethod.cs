/*
 * Describes a method on a type assembled in code, exposing it through the MethodInfo API. The
 * owner, name, attributes, generic parameters, return type and parameters are captured once in the
 * constructor, and every query is answered from those fields. Arrays handed out are copies, so
 * callers cannot alter the stored signature.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace PelsaVan.Reflection
{
	internal class ClrCodeMethod : MethodInfo
	{
		private readonly String _name;
		private readonly MethodAttributes _attributes;
		private readonly Type _owner;
		private readonly Type[] _generics;
		private readonly Type _return;
		private readonly ParameterInfo[] _parameters;

		/// <summary>
		/// Static Equals and ReferenceEquals are redeclared here only to forward to Object and to
		/// hide them from editor completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static new Boolean Equals(Object objA, Object objB)
		{
			return Object.Equals(objA, objB);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static new Boolean ReferenceEquals(Object objA, Object objB)
		{
			return Object.ReferenceEquals(objA, objB);
		}

		public ClrCodeMethod(Type owner, String name, MethodAttributes attributes, IEnumerable<Type> generics, Type @return, IEnumerable<ParameterInfo> parameters)
		{
			Checker.ArgumentNotNull(owner, 1);
			Checker.ArgumentNotNull(name, 1);
			Checker.ArgumentNotNull(@return, 1);
			Checker.ArgumentNotNull(parameters, 1);
			this._owner = owner;
			this._name = name;
			this._attributes = attributes;
			// Unlike the other arguments, generics may be null. It then becomes an empty array, so
			// the method is reported as non-generic.
			this._generics = (generics ?? Type.EmptyTypes).ToArray();
			this._return = @return;
			this._parameters = parameters.ToArray();
		}
		public override String Name
		{
			get
			{
				return this._name;
			}
		}
		public override MethodAttributes Attributes
		{
			get
			{
				return this._attributes;
			}
		}
		public override Type ReturnType
		{
			get
			{
				return this._return;
			}
		}
		public override Type DeclaringType
		{
			get
			{
				return this._owner;
			}
		}
		public override Type ReflectedType
		{
			get
			{
				return this.DeclaringType;
			}
		}
		public override Boolean IsGenericMethodDefinition
		{
			get
			{
				// Any generic parameter makes this a definition, and IsGenericMethod mirrors it. A
				// method with two generics therefore reports true for both, and there is no
				// separate closed form.
				return this._generics.Length > 0;
			}
		}
		public override Boolean IsGenericMethod
		{
			get
			{
				return this.IsGenericMethodDefinition;
			}
		}
		public override Type[] GetGenericArguments()
		{
			return this._generics.ToArray();
		}
		public override ParameterInfo[] GetParameters()
		{
			return this._parameters.ToArray();
		}
		public override ICustomAttributeProvider ReturnTypeCustomAttributes
		{
			get
			{
				return this._return.ToParameter(String.Empty);
			}
		}
		public override MethodInfo GetBaseDefinition()
		{
			// With no overridden method to point to, the method reports itself as its own base
			// definition.
			return this;
		}
		public override MethodImplAttributes GetMethodImplementationFlags()
		{
			return MethodImplAttributes.IL;
		}
		public override RuntimeMethodHandle MethodHandle
		{
			get
			{
				return new RuntimeMethodHandle();
			}
		}
		public override Object Invoke(Object obj, BindingFlags invokeAttr, Binder binder, Object[] parameters, System.Globalization.CultureInfo culture)
		{
			return null;
		}
		public override Object[] GetCustomAttributes(Type attributeType, Boolean inherit)
		{
			return new Object[0];
		}
		public override Object[] GetCustomAttributes(Boolean inherit)
		{
			return new Object[0];
		}
		public override Boolean IsDefined(Type attributeType, Boolean inherit)
		{
			return false;
		}
	}
}
