namespace DevExpress.SolriNex.StructuralParser {
	public abstract partial class TypeDeclaration {
		/// <summary>
		/// The parsed tree keeps no attribute elements, so a declaration has none.
		/// </summary>
		public IAttributeElementCollection Attributes {
			get { return EmptyLiteElements.EmptyIAttributeElementCollection; }
		}
	}
}
