/*
 * Concrete description of a class or generic instantiation that exists only as metadata.
 * ClrCodeTypeCore holds names, base, interfaces and generic arguments, while this subclass adds
 * the declaring type, name formatting, structural equality and filtered lookups. MakeGenericType
 * goes through the core's instantiation constructor, which validates the arguments and substitutes
 * them into the base type and interfaces. Member queries return null or empty results, and
 * Assembly and Module are null, so the type exposes no constructors, fields, methods, properties
 * or events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PelsaVan.Numerics;

namespace PelsaVan.Reflection
{
	internal class ClrCodeType : ClrCodeTypeCore
	{
		/// <summary>
		/// Null for a top-level type. When set, it supplies Namespace, and the core then maps
		/// visibility to nested visibility and MemberType to NestedType.
		/// </summary>
		private readonly Type _declaring_type;
		public ClrCodeType(
			String name,
			String @namespace,
			TypeAttributes attributes,
			Type @base,
			IEnumerable<Type> @interface,
			IEnumerable<Type> genericParameters,
			Type owner)
			: base(name, @namespace, attributes, @base, @interface, genericParameters)
		{
			this._declaring_type = owner;
		}
		/// <summary>
		/// Builds an instantiation of def, and the core constructor checks def and typeArguments.
		/// </summary>
		public ClrCodeType(ClrCodeTypeCore def, Type[] typeArguments)
			: base(def, typeArguments)
		{
		}
		public sealed override Type MakeGenericType(params Type[] typeArguments)
		{
			return new ClrCodeType(this, typeArguments);
		}
		/// <summary>
		/// Formats as namespace, a dot and the bare name, and generic types add a backtick, the
		/// argument count and the arguments in brackets joined with commas. FullName returns the
		/// same text.
		/// </summary>
		public sealed override String ToString()
		{
			var name = (this.Namespace.Length > 0 && !this.IsGenericParameter ? this.Namespace + "." : "") + this.NameCore;
			if (this.IsGenericType)
			{
				var typeArguments = this.GetGenericArguments();
				return name + "`" + typeArguments.Length + "[" + typeArguments.ToStrings().ToSingleString(",") + "]";
			}
			return name;
		}
		/// <summary>
		/// Compares structurally rather than by reference: name (including the argument count),
		/// namespace, flags, base type, genericity, assembly and, for generic types, the arguments
		/// in order. o must not be null. Assembly is null here, so a runtime type with an assembly
		/// does not compare equal.
		/// </summary>
		public override Boolean Equals(Type o)
		{
			return
				this.Name == o.Name &&
				this.Namespace == o.Namespace &&
				this.Attributes == o.Attributes &&
				this.BaseType == o.BaseType &&
				this.IsGenericType == o.IsGenericType &&
				this.Assembly == o.Assembly &&
				(this.IsGenericType ?
					this.GetGenericArguments().SequenceEqual(o.GetGenericArguments()) :
					true);
		}
		public override Boolean Equals(Object o)
		{
			return o is Type && this.Equals(o as Type);
		}
		/// <summary>
		/// Hashes only the name, which equal types always share, so it agrees with Equals.
		/// </summary>
		public override Int32 GetHashCode()
		{
			return this.Name.GetHashCode();
		}
		public override Type DeclaringType { get { return this._declaring_type; } }
		/// <summary>
		/// A nested type reports its declaring type's namespace instead of the one given to the
		/// constructor.
		/// </summary>
		public override String Namespace { get { return this._declaring_type != null ? this._declaring_type.Namespace : base.Namespace; } }
		private String GenericCountText { get { return this.IsGenericType ? ("`" + this.GetGenericArguments().Length) : ""; } }
		/// <summary>
		/// Appends the argument count. For example, NameCore "Box" with two generic arguments gives
		/// "Box`2", and a non-generic type gives just NameCore.
		/// </summary>
		public sealed override String Name { get { return this.NameCore + this.GenericCountText; } }
		/// <summary>
		/// An instantiation counts as open if any argument still contains parameters, which is
		/// checked recursively through each argument.
		/// </summary>
		public sealed override Boolean ContainsGenericParameters { get { return this.IsGenericParameter || this.IsGenericTypeDefinition || (this.IsGenericType && this.GetGenericArguments().Where(arg => arg.ContainsGenericParameters).Any()); } }
		/// <summary>
		/// With ignoreCase, both names are compared after ToUpper. The first matching interface
		/// wins, or null if none matches.
		/// </summary>
		public sealed override Type GetInterface(String name, Boolean ignoreCase)
		{
			var match =
				from inf in this.GetInterfaces().Where()
				where ignoreCase ?
					(inf.Name.ToUpper() == name.ToUpper()) :
					(inf.Name == name)
				select inf;
			return match.FirstOrDefault();
		}
		public sealed override Type GetNestedType(String name, BindingFlags bindingAttr)
		{
			var match = from type in this.GetNestedTypes(bindingAttr).Where()
						where type.Name == name
						select type;
			return match.FirstOrDefault();
		}
		/// <summary>
		/// Both filter GetCustomAttributes(inherit) by Inherits. That returns an empty array here
		/// unless a subclass overrides it, in which case they yield false and an empty array.
		/// </summary>
		public sealed override Boolean IsDefined(Type attributeType, Boolean inherit)
		{
			return this.GetCustomAttributes(inherit).
				Where().
				Where(att => att.GetType().Inherits(attributeType)).
				Any();
		}
		public sealed override Object[] GetCustomAttributes(Type attributeType, Boolean inherit)
		{
			return this.GetCustomAttributes(inherit).
				Where().
				Where(att => att.GetType().Inherits(attributeType)).
				ToArray();
		}
		/// <summary>
		/// Value-type status comes from the base type alone, via Inherits against System.ValueType.
		/// </summary>
		protected sealed override Boolean IsValueTypeImpl()
		{
			return this.BaseType.Inherits(typeof(ValueType));
		}
		public override Boolean IsEnum { get { return false; } }
		public override Boolean IsGenericParameter { get { return false; } }
		public override String FullName { get { return this.ToString(); } }
		/// <summary>
		/// The type is its own underlying system type, with no runtime type behind it.
		/// </summary>
		public override Type UnderlyingSystemType { get { return this; } }
		protected override Boolean HasElementTypeImpl() { return false; }
		protected override Boolean IsArrayImpl() { return false; }
		protected override Boolean IsByRefImpl() { return false; }
		protected override Boolean IsPointerImpl() { return false; }
		public sealed override Assembly Assembly { get { return null; } }
		public override Type GetElementType() { return null; }
		public override Type[] GetNestedTypes(BindingFlags bindingAttr) { return Type.EmptyTypes; }
		public override Object[] GetCustomAttributes(Boolean inherit) { return new Object[0]; }
		protected override Boolean IsCOMObjectImpl() { return false; }
		protected override Boolean IsPrimitiveImpl() { return false; }
		public sealed override Module Module { get { return null; } }
		public sealed override String AssemblyQualifiedName { get { return ""; } }
		public sealed override Guid GUID { get { return Guid.Empty; } }
		protected sealed override ConstructorInfo GetConstructorImpl(BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers) { return null; }
		public sealed override ConstructorInfo[] GetConstructors(BindingFlags bindingAttr) { return null; }
		public sealed override EventInfo GetEvent(String name, BindingFlags bindingAttr) { return null; }
		public sealed override EventInfo[] GetEvents(BindingFlags bindingAttr) { return new EventInfo[0]; }
		public sealed override FieldInfo GetField(String name, BindingFlags bindingAttr) { return null; }
		public sealed override FieldInfo[] GetFields(BindingFlags bindingAttr) { return new FieldInfo[0]; }
		public sealed override MemberInfo[] GetMembers(BindingFlags bindingAttr) { return new MemberInfo[0]; }
		protected sealed override MethodInfo GetMethodImpl(String name, BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers) { return null; }
		public sealed override MethodInfo[] GetMethods(BindingFlags bindingAttr) { return new MethodInfo[0]; }
		public sealed override PropertyInfo[] GetProperties(BindingFlags bindingAttr) { return new PropertyInfo[0]; }
		protected sealed override PropertyInfo GetPropertyImpl(String name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers) { return null; }
		public sealed override Object InvokeMember(String name, BindingFlags invokeAttr, Binder binder, Object target, Object[] args, ParameterModifier[] modifiers, System.Globalization.CultureInfo culture, String[] namedParameters) { return null; }
	}
}
