namespace DevExpress.SolriNex.StructuralParser {
	public interface ISourceTreeResolver {
		SourceTreeResolverOptions Options { get; }
		IElement Resolve(IPrimitiveExpression expression);
		IElement ResolveExpression(IExpression expression);
		IElement ResolveElementType(IElement element);
		IElement ResolveType(ITypeReferenceExpression typeRef);
		IElement FindFirstDeclaration(IExpression expression);
		IElement ResolveMethodGroup(IExpression expression);
	}
}
