namespace DevExpress.SolriNex.StructuralParser {
	// The host services the project symbol cache asks for.
	public static partial class ParserServices {
		public static bool HasDocumentServices {
			get { return DocumentServices != null; }
		}
	}
}
