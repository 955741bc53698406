/*
 * Primitive type kinds; Bool and Int are aliases that the helpers map onto Boolean and Int32.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public enum PrimitiveType {
		Unknown,
		Void,
		Boolean,
		Bool,
		Char,
		SByte,
		Byte,
		Int16,
		UInt16,
		Int32,
		Int,
		UInt32,
		Int64,
		UInt64,
		Single,
		Double,
		Decimal,
		String,
		Object,
		DateTime,
		Pointer
	}
}
