namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Finds the declarations that expressions refer to.
	/// </summary>
	public interface ISourceTreeResolver {
		IElement Resolve(IPrimitiveExpression expression);
		IElement ResolveType(ITypeReferenceExpression expression);
	}
}
