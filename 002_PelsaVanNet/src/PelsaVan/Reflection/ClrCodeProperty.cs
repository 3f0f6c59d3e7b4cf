/*
 * Describes a non-indexed property on a type under construction. The constructor defines a get_
 * accessor on the owner through DefineMethod and, only when its flag asks for one, a set_
 * accessor, and the PropertyInfo overrides report those methods along with the owner and type.
 * GetValue gives null, SetValue does nothing, and no custom attributes are carried.
 */
using System;
using System.ComponentModel;
using System.Reflection;

using PelsaVan.Numerics;

namespace PelsaVan.Reflection
{
	internal class ClrCodeProperty : PropertyInfo
	{
		private readonly String _name;
		private readonly Type _type;
		private readonly Type _owner;
		private readonly MethodInfo _getter;
		/// <summary>
		/// Null when the constructor's setter flag is false, which makes CanWrite false and
		/// GetSetMethod return null.
		/// </summary>
		private readonly MethodInfo _setter;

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

		public ClrCodeProperty(Type owner, String name, MethodAttributes attribute, Type type, Boolean setter)
		{
			Checker.ArgumentNotNull(owner, 1);
			Checker.ArgumentNotNull(name, 1);
			Checker.ArgumentNotNull(type, 1);
			this._owner = owner;
			this._name = name;
			this._type = type;
			// The accessors use the get_ and set_ prefixes on the property name, and the setter
			// takes one parameter named "value" of the property type.
			this._getter = owner.DefineMethod("get_" + name, attribute, type);
			this._setter = setter ? owner.DefineMethod("set_" + name, attribute, null, type.ToParameter("value")) : null;
		}
		public override String Name
		{
			get
			{
				return this._name;
			}
		}
		public override Type PropertyType
		{
			get
			{
				return this._type;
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
		public override Boolean CanRead
		{
			get
			{
				// True whenever DefineMethod returned a method, because a getter is requested on
				// every construction.
				return this._getter != null;
			}
		}
		public override Boolean CanWrite
		{
			get
			{
				return this._setter != null;
			}
		}
		public override PropertyAttributes Attributes
		{
			get
			{
				return PropertyAttributes.None;
			}
		}
		/// <summary>
		/// The nonPublic flag is ignored, and the stored accessor is returned as is.
		/// </summary>
		public override MethodInfo GetGetMethod(Boolean nonPublic)
		{
			return this._getter;
		}
		public override MethodInfo GetSetMethod(Boolean nonPublic)
		{
			return this._setter;
		}
		public override MethodInfo[] GetAccessors(Boolean nonPublic)
		{
			return new MethodInfo[0];
		}
		/// <summary>
		/// No index parameters are reported, so the property never appears as an indexer.
		/// </summary>
		public override ParameterInfo[] GetIndexParameters()
		{
			return new ParameterInfo[0];
		}
		public override Object GetValue(Object obj, BindingFlags invokeAttr, Binder binder, Object[] index, System.Globalization.CultureInfo culture)
		{
			return null;
		}
		public override void SetValue(Object obj, Object value, BindingFlags invokeAttr, Binder binder, Object[] index, System.Globalization.CultureInfo culture)
		{
		}
		/// <summary>
		/// No attributes are recorded, so both overloads return a fresh empty array and IsDefined
		/// is false.
		/// </summary>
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
