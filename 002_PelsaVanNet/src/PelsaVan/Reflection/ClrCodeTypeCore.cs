/*
 * Abstract Type that carries the shared state of a metadata-only type: name, namespace,
 * attributes, base type, flattened interfaces, generic arguments and generic type definition. A
 * definition is built from names and generic parameters, each wrapped in a ClrCodeGenericParameter
 * tied to this instance. An instantiation copies a definition and pairs it with the supplied
 * arguments. Both paths end in one private constructor, which checks inputs, expands the interface
 * set, and rewrites the base type and interfaces by replacing generic parameters with their paired
 * types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

using PelsaVan.Numerics;

namespace PelsaVan.Reflection
{
	internal abstract class ClrCodeTypeCore : Type
	{
		private readonly String _name_core;
		private readonly String _name_space;
		private readonly TypeAttributes _attributes;
		/// <summary>
		/// Not readonly, because ToGenericReplacedType stores the substituted base after the
		/// constructor has assigned it.
		/// </summary>
		private Type _base_type;
		private readonly Type[] _interfaces;
		private readonly Type[] _generic_arguments;
		/// <summary>
		/// Refers to this instance for a definition or non-generic type, and to the shared
		/// definition for an instantiation.
		/// </summary>
		private readonly Type _generic_type_definition;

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
		/// The chained constructor runs before the checks in the body, so def and typeArguments are
		/// validated only after the instance is built. The pairs made from typeArguments and def's
		/// generic arguments drive substitution, and their values become this instance's arguments.
		/// </summary>
		protected ClrCodeTypeCore(ClrCodeTypeCore def, Type[] typeArguments)
			: this(
				def._name_core,
				def._name_space,
				def._attributes,
				def._base_type,
				def._interfaces,
				null,
				def._generic_type_definition,
				typeArguments.ZipKey(def._generic_arguments).ToArray())
		{
			Checker.ArgumentNotNull(def, 2);
			Checker.ArgumentNotNull(typeArguments, 2);
			// Only an open definition can be instantiated, with exactly one argument per parameter
			// and each argument passing IsMatchedGenerics for its parameter.
			Checker.ArgumentTrue(def.IsGenericType, 2);
			Checker.ArgumentTrue(def.IsGenericTypeDefinition, 2);
			Checker.ArgumentTrue(def._generic_arguments.Length == typeArguments.Length, 2);
			Checker.ArgumentTrue(
				def._generic_arguments
					.Zip(typeArguments, (para, cand) => cand.IsMatchedGenerics(para))
					.All(),
				2);
			// For value types, no argument may have def as its generic type definition.
			if (this.IsValueType)
			{
				Checker.ArgumentTrue(
					typeArguments.All(cand => cand.ToGenericTypeDefinition() != def),
					2);
			}
		}
		public ClrCodeTypeCore(String name, String @namespace, TypeAttributes attributes, Type @base, IEnumerable<Type> @interface, IEnumerable<Type> genericParameters)
			: this(name, @namespace, attributes, @base, @interface, genericParameters, null, null)
		{
		}
		private ClrCodeTypeCore(String name, String @namespace, TypeAttributes attributes, Type @base, IEnumerable<Type> @interface, IEnumerable<Type> genericParameters, Type genericTypeDefinition, IEnumerable<KeyValuePair<Type, Type>> genericParamArgPairs)
		{
			// Null pairs mark a definition: each distinct generic parameter is paired with a new
			// ClrCodeGenericParameter that carries its index and this type.
			if (genericParamArgPairs == null)
			{
				genericParamArgPairs = (from g in (genericParameters ?? Type.EmptyTypes).Where() where g.IsGenericParameter select g)
					.Distinct()
					.ZipValue((gp, index) => ((Type)new ClrCodeGenericParameter(gp, index, this)))
					.ToArray();
			}
			Checker.ArgumentNotNull(name, 2);
			Checker.ArgumentNotNull(@namespace, 2);
			Checker.ArgumentTrue(!String.IsNullOrWhiteSpace(name), 2);
			// A null base is allowed, but a given base must be an unsealed class that is neither a
			// value type nor a generic parameter.
			if (@base != null)
			{
				Checker.ArgumentTrue(
					@base.IsClass &&
					!@base.IsValueType &&
					!@base.IsSealed &&
					!@base.IsGenericParameter,
					2);
			}

			this._name_core = name;
			this._name_space = @namespace;
			this._attributes = attributes;
			this._base_type = @base;
			// The given interfaces plus the base are each expanded to themselves and their
			// SafeGetInterfaces. Non-interfaces such as the base class are then dropped, and
			// duplicates removed, with IsUnknown types compared by their ToString text.
			this._interfaces =
				(@interface ?? Type.EmptyTypes).Where()
					.Where(inf => inf.IsInterface)
					.ConcatItem(@base)
					.Where()
					.SelectMany(inf => inf.SafeGetInterfaces().ConcatInFirst(inf))
					.Where(inf => inf.IsInterface)
					.Distinct(inf => inf.IsUnknown() ? (Object)inf.ToString() : (Object)inf)
					.ToArray();
			this._generic_type_definition = genericTypeDefinition ?? this;
			this._generic_arguments = genericParamArgPairs.SelectValue().ToArray();
			// Each argument that is a ClrCodeGenericParameter is handed the same pairs through its
			// own ToGenericReplacedType.
			foreach (var genericParameter in this._generic_arguments.Select(arg => arg as ClrCodeGenericParameter).Where())
			{
				genericParameter.ToGenericReplacedType(genericParamArgPairs);
			}
			{
				// 総称型定義にて定義されている型たち(型を持っていた場合に組み込みに使う)
				var paramDefinedTypes =
					TypeInference.Cash<Type>(genericTypeDefinition).Repeat(1).Concat(
						from inf in this._interfaces.ConcatItem(this._base_type).Where()
						let iArgs = inf.GetGenericArguments()
						let iParams = inf.ToGenericTypeDefinition().GetGenericArguments()
						from pair in iArgs.Zip(iParams, (arg, param) => arg == param ? param : null)
						select pair)
					.Where();
				// Where a base or interface still has its own parameter as an argument, as with an
				// open IEquatable<> passed in, that parameter is paired with this type, so the
				// rewrite puts this type in its place. These pairs follow the earlier ones, and
				// the first match wins, so real parameters keep their arguments.
				genericParamArgPairs = genericParamArgPairs.Concat(paramDefinedTypes.ZipValue(from => (Type)this)).ToArray();
				this.ToGenericReplacedType(genericParamArgPairs);
			}
		}
		/// <summary>
		/// Rewrites the base and every interface in place. The interfaces array was made by ToArray
		/// in the constructor, so no caller's array changes.
		/// </summary>
		private void ToGenericReplacedType(IEnumerable<KeyValuePair<Type, Type>> paramArgPairs)
		{
			if (this._base_type != null)
			{
				this._base_type = this.ToGenericReplacedType(this._base_type, paramArgPairs, out _);
			}
			for (var i = 0; i < this._interfaces.Length; i++)
			{
				this._interfaces[i] = this.ToGenericReplacedType(this._interfaces[i], paramArgPairs, out _);
			}
		}
		/// <summary>
		/// Returns from untouched when it has no open parameters, and a type equal to a pair's key
		/// becomes that pair's value. Otherwise its arguments are rewritten recursively, and the
		/// type is rebuilt through its definition's MakeGenericType only when one of them changed,
		/// which changed reports.
		/// </summary>
		private Type ToGenericReplacedType(Type from, IEnumerable<KeyValuePair<Type, Type>> paramArgPairs, out Boolean changed)
		{
			changed = false;
			if (!from.ContainsGenericParameters)
			{
				// 置き換える必要なし
				return from;
			}
			// With no matching pair, FirstOrDefault yields a default KeyValuePair whose Value is
			// null, so control falls through to rewriting the arguments.
			var replaceTo = paramArgPairs.Where(pair => from == pair.Key).FirstOrDefault().Value;
			if (replaceTo != null)
			{
				changed = true;
				return replaceTo;
			}
			var genericArguments = from.GetGenericArguments();
			for (var i = 0; i < genericArguments.Length; i++)
			{
				if (genericArguments[i].ContainsGenericParameters)
				{
					genericArguments[i] = this.ToGenericReplacedType(genericArguments[i], paramArgPairs, out var c);
					if (c)
					{
						changed = true;
					}
				}
			}
			return changed ? from.ToGenericTypeDefinition().MakeGenericType(genericArguments) : from;
		}

		protected String NameCore { get { return this._name_core; } }
		public override string Namespace { get { return this._name_space; } }
		public sealed override Type BaseType { get { return this._base_type; } }
		protected sealed override TypeAttributes GetAttributeFlagsImpl()
		{
			// For a nested type, Public becomes NestedPublic and NotPublic becomes NestedPrivate,
			// keeping the other bits. For example, Public|Sealed gives NestedPublic|Sealed, and
			// other visibilities pass through unchanged.
			if (this.DeclaringType != null)
			{
				// 外部アクセシビリティ情報がPublic相当か調べる
				switch (this._attributes & TypeAttributes.VisibilityMask)
				{
					case TypeAttributes.Public:
						// NestedPublicにしてリターン
						return (this._attributes & ~TypeAttributes.VisibilityMask) | TypeAttributes.NestedPublic;
					case TypeAttributes.NotPublic:
						// NestedPrivateにしてリターン
						return (this._attributes & ~TypeAttributes.VisibilityMask) | TypeAttributes.NestedPrivate;
				}
			}
			return this._attributes;
		}
		public sealed override MemberTypes MemberType { get { return this.DeclaringType != null ? MemberTypes.NestedType : MemberTypes.TypeInfo; } }
		/// <summary>
		/// Returns a copy so callers cannot alter the stored interfaces, and GetGenericArguments
		/// does the same for the arguments.
		/// </summary>
		public sealed override Type[] GetInterfaces()
		{
			return this._interfaces.ToArray();
		}
		public sealed override Type GetGenericTypeDefinition()
		{
			Checker.StateTrue(this.IsGenericType, 1);
			return this._generic_type_definition;
		}
		/// <summary>
		/// A definition is recognised by reference identity with its stored definition, not by
		/// Equals.
		/// </summary>
		public override Boolean IsGenericTypeDefinition{get { return this.IsGenericType && Object.ReferenceEquals(this, this._generic_type_definition); }}
		/// <summary>
		/// Any generic argument, whether a parameter or a concrete type, makes the type generic.
		/// </summary>
		public override Boolean IsGenericType{get { return this._generic_arguments.Length > 0; }}
		public sealed override Type[] GetGenericArguments()
		{
			return this._generic_arguments.ToArray();
		}
	}
}
