/*
 * Describes an event on a type under construction. The constructor defines add and remove accessor
 * methods on the owner through DefineMethod, plus a raise method when the handler type yields
 * delegate info, and the EventInfo overrides hand those methods back.
 */
using System;
using System.Linq;
using System.Reflection;

using PelsaVan.Text;
using PelsaVan.Numerics;

namespace PelsaVan.Reflection
{
	internal class ClrCodeEvent : EventInfo
	{
		private readonly String _name;
		private readonly Type _owner;
		private readonly Type _type;
		private readonly MethodInfo _add;
		private readonly MethodInfo _remove;
		/// <summary>
		/// Stays null when DelegateInfo.FromDelegateType gives null for the handler type, so
		/// GetRaiseMethod then returns null.
		/// </summary>
		private readonly MethodInfo _raise;

		public ClrCodeEvent(Type owner, String name, MethodAttributes attributes, Type type)
		{
			Checker.ArgumentNotNull(owner, 1);
			Checker.ArgumentNotNull(name, 1);
			Checker.ArgumentNotNull(type, 1);
			this._owner = owner;
			this._name = name;
			this._type = type;
			// Add and remove each take one parameter named "value" of the handler type.
			this._add = this._owner.DefineMethod(
				"add_" + this._name,
				attributes,
				null,
				type.ToParameter("value"));
			this._remove = this._owner.DefineMethod(
				"remove_" + this._name,
				attributes,
				null,
				type.ToParameter("value"));
			DelegateInfo @delegate = DelegateInfo.FromDelegateType(type);
			if (@delegate != null)
			{
				// Each raise parameter is named from its position through ToExcelColumnLabel,
				// lowercased, and the delegate's Return is passed along with them.
				this._raise = this._owner.DefineMethod(
					"On" + this._name,
					attributes,
					null,
					@delegate.Return,
					(from pair in @delegate.Parameters.Indexed<Type>()
					 select pair.Element.ToParameter(pair.Index.ToExcelColumnLabel().ToLower())).ToArray());
			}
		}
		public override String Name
		{
			get
			{
				return this._name;
			}
		}
		public override EventAttributes Attributes
		{
			get
			{
				return EventAttributes.None;
			}
		}
		public override Type EventHandlerType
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
		/// <summary>
		/// The nonPublic flag is ignored here and in the other accessor getters, which return the
		/// stored method as is.
		/// </summary>
		public override MethodInfo GetAddMethod(Boolean nonPublic)
		{
			return this._add;
		}
		public override MethodInfo GetRaiseMethod(Boolean nonPublic)
		{
			return this._raise;
		}
		public override MethodInfo GetRemoveMethod(Boolean nonPublic)
		{
			return this._remove;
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
