/*
 * Holds the metadata of a field on a type being built. The constructor fixes the owner, name,
 * attributes and field type, and the FieldInfo overrides read them back. Handle, value access and
 * custom attributes answer with default or empty results.
 */
using System;
using System.Reflection;
using PelsaVan.Numerics;
using System.ComponentModel;

namespace PelsaVan.Reflection
{
	internal class ClrCodeField : FieldInfo
	{
		private readonly String _name;
		private readonly FieldAttributes _attributes;
		private readonly Type _owner;
		private readonly Type _type;

		/// <summary>
		/// Hides the static Object.Equals reachable through FieldInfo and forwards to it unchanged,
		/// and EditorBrowsable keeps it out of code completion.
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

		/// <summary>
		/// All three reference arguments must be non-null, while the attribute flags are stored
		/// without any check.
		/// </summary>
		public ClrCodeField(Type owner, String name, FieldAttributes attributes, Type type)
		{
			Checker.ArgumentNotNull(owner, 1);
			Checker.ArgumentNotNull(name, 1);
			Checker.ArgumentNotNull(type, 1);
			this._owner = owner;
			this._name = name;
			this._attributes = attributes;
			this._type = type;
		}
		public override String Name
		{
			get
			{
				return this._name;
			}
		}
		public override FieldAttributes Attributes
		{
			get
			{
				return this._attributes;
			}
		}
		public override Type FieldType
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
		/// <summary>
		/// No separate reflected view is kept, so both DeclaringType and ReflectedType report the
		/// owner.
		/// </summary>
		public override Type ReflectedType
		{
			get
			{
				return this.DeclaringType;
			}
		}
		public override RuntimeFieldHandle FieldHandle
		{
			get
			{
				// A default-constructed RuntimeFieldHandle is returned rather than a handle
				// obtained from the runtime.
				return new RuntimeFieldHandle();
			}
		}
		/// <summary>
		/// GetValue gives null for any object and SetValue drops the value, since the field keeps
		/// no storage.
		/// </summary>
		public override Object GetValue(Object obj)
		{
			return null;
		}
		public override void SetValue(Object obj, Object value, BindingFlags invokeAttr, Binder binder, System.Globalization.CultureInfo culture)
		{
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
