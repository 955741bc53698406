namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis {
	/// <summary>
	/// Knows which types get a zero value rather than null by default.
	/// </summary>
	public static class DefaultValueGenerator {
		/// <summary>
		/// True for structs, enums and the primitive value types.
		/// </summary>
		public static bool IsValueType(ITypeElement type) {
			if (type == null)
				return false;
			LanguageElementType elementType = type.ElementType;
			if (elementType == LanguageElementType.Struct || elementType == LanguageElementType.Enum)
				return true;
			string fullName = type.FullName;
			return PrimitiveTypeUtils.IsPrimitiveType(fullName) && fullName != "System.String" && fullName != "System.Object";
		}
	}
}
