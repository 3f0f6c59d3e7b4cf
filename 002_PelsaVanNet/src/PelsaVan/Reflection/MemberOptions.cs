/*
 * Flags describing a code member: its member kind, type kind, modifiers and accessibility, every
 * named value a distinct bit so any set can be OR-ed together.
 */
using System;
using System.Reflection;

namespace PelsaVan.Reflection
{
	[Flags]
	public enum MemberOptions
	{
		#region Member

		Constructor = 0x1,

		Event = 0x2,

		Field = 0x4,

		Method = 0x8,

		Property = 0x10,

		TypeInfo = 0x20,

		Custom = 0x40,

		NestedType = 0x80,

		/// <summary>
		/// Equals 0xBF; Custom (0x40) is left out, so masking with this keeps only the built-in
		/// member kinds.
		/// </summary>
		MemberTypeMask = Constructor | Event | Field | Method | Property | TypeInfo | NestedType,

		#endregion

		#region Type

		Class = 0x100,

		Interface = 0x200,

		Delegate = 0x400,

		Struct = 0x800,

		Enum = 0x10000,

		#endregion

		#region Member Config

		Static = 0x1000,

		Partial = 0x2000,

		ReadOnly = 0x4000,

		New = 0x8000,

		Const = 0x20000,

		#endregion

		#region Method Config

		Abstract = 0x100000,

		Sealed = 0x200000,

		Virtual = 0x400000,

		Override = 0x800000,

		#endregion

		#region Attributes

		Internal = 0x1000000,

		Private = 0x2000000,

		Protected = 0x4000000,

		Public = 0x8000000,

		#endregion
	}
}
