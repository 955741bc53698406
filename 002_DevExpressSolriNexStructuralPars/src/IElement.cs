namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A node of the source tree: a declaration, a statement or an expression.
	/// </summary>
	public interface IElement {
		LanguageElementType ElementType { get; }
		IElement Parent { get; }
		IElementCollection Children { get; }
		SourceRange FirstRange { get; }
		bool IsTypeDeclaration { get; }
	}
}
