namespace DevExpress.SolriNex.StructuralParser {
	public enum PrimitiveType {
		Void,
		Object,
		String,
		Char,
		Boolean,
		Bool,
		SByte,
		Byte,
		Int,
		Int32,
		UInt32,
		Int64,
		UInt64,
		Single,
		Double,
		Decimal,
		DateTime,
		Pointer
	}
}
