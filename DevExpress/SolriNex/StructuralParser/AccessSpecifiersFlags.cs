/*
 * Declaration modifiers as bits of one uint, so several combine with OR; every single modifier has
 * its own bit.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Flags]
	enum AccessSpecifiersFlags : uint
	{
		None = 0,
		Abstract = 0x1,
		Virtual = 0x2,
		Override = 0x4,
		New = 0x8,
		Volatile = 0x10,
		Const = 0x20,
		/// <summary>
		/// Both bits together, not a bit of its own.
		/// </summary>
		ConstVolatile = Const | Volatile,
		Partial = 0x40,
		ReadOnly = 0x80,
		Static = 0x100,
		Sealed = 0x200,
		Extern = 0x400
	}
}
