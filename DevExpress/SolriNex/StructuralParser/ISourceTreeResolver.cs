namespace DevExpress.SolriNex.StructuralParser {
	public interface ISourceTreeResolver {
		SourceTreeResolverOptions Options { get; }
		IElement Resolve(IPrimitiveExpression expression);
		IElement Resolve(ITypeReferenceExpression expression);
		/// <summary>
		/// The core type of a primitive type, looked up from start.
		/// </summary>
		IElement Resolve(IElement start, PrimitiveType type);
		IElement ResolveExpression(IExpression expression);
		IElement ResolveElementType(IElement element);
		IElement ResolveType(ITypeReferenceExpression typeRef);
		IElement FindFirstDeclaration(IExpression expression);
		IElement ResolveMethodGroup(IExpression expression);
	}
}
