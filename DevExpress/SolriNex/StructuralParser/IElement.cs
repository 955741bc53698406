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
		string Name { get; }
		/// <summary>
		/// The name with the names of the enclosing namespaces and types before it, dot separated.
		/// </summary>
		string FullName { get; }
		ISourceFileCollection Files { get; }
		ISourceFile FirstFile { get; }
		TextRange FirstNameRange { get; }
		ITextRangeCollection Ranges { get; }
		ITextRangeCollection NameRanges { get; }
		IProjectElement Project { get; }
		/// <summary>
		/// The assembly model the element was read from; null for elements parsed from source.
		/// </summary>
		IAssemblyModel AssemblyModel { get; }
		bool InReferencedAssembly { get; }
		/// <summary>
		/// True for a node the parser made up (no text stands behind it).
		/// </summary>
		bool IsFakeNode { get; }
		/// <summary>
		/// Every element below this one, depth first.
		/// </summary>
		IElementCollection AllChildren { get; }
		ITypeElement ParentType { get; }
		IMethodElement ParentMethod { get; }
		IPropertyElement ParentProperty { get; }
		IEventElement ParentEvent { get; }
		IMemberElement ParentMember { get; }
		INamespaceElement ParentNamespace { get; }
		/// <summary>
		/// The nearest ancestor of the given element type (or of either type), or null.
		/// </summary>
		IElement GetParent(LanguageElementType elementType);
		IElement GetParent(LanguageElementType elementType, LanguageElementType otherElementType);
		bool IsParentedBy(IElement element);
	}
}
