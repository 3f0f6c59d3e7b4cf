/*
 * Describes a constructor on a type assembled in code, exposing it through the ConstructorInfo
 * API. The owner, the attributes and a snapshot of the parameters are fixed when the object is
 * built and never change. Every other reflection query on it is answered from those three fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace PelsaVan.Reflection
{
	internal class ClrCodeConstructor : ConstructorInfo
	{
		private readonly MethodAttributes _attributes;
		private readonly Type _owner;
		private readonly ParameterInfo[] _parameters;

		/// <summary>
		/// Hides the static Object.Equals reachable through this type and keeps it out of editor
		/// completion. It only forwards to Object.Equals, so results are identical.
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

		public ClrCodeConstructor(Type owner, MethodAttributes attributes, IEnumerable<ParameterInfo> parameters)
		{
			Checker.ArgumentNotNull(owner, 1);
			Checker.ArgumentNotNull(parameters, 1);
			this._owner = owner;
			this._attributes = attributes;
			// ToArray copies the sequence, so later changes to the caller's collection do not
			// reach this constructor.
			this._parameters = parameters.ToArray();
		}
		public override String Name
		{
			get
			{
				// IsStatic reads the Static flag in Attributes. For example, Public|Static yields
				// ".cctor" and plain Public yields ".ctor".
				return this.IsStatic ? ConstructorInfo.TypeConstructorName : ConstructorInfo.ConstructorName;
			}
		}
		public override MethodAttributes Attributes
		{
			get
			{
				return this._attributes;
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
		public override ParameterInfo[] GetParameters()
		{
			// Returns a fresh copy on each call, so a caller writing into the array cannot alter
			// the stored parameters.
			return this._parameters.ToArray();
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
		public override Object Invoke(BindingFlags invokeAttr, Binder binder, Object[] parameters, System.Globalization.CultureInfo culture)
		{
			return null;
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
