/*
 * Gives every Expression a Resolve that works only with a SourceTreeResolver. It tests the
 * expression against interface kinds in a fixed order and calls the SourceTreeResolver.Resolve
 * overload for the first match. Any other resolver, or a kind that matches none of the tests, gets
 * null.
 */
namespace DevExpress.SolriNex.StructuralParser {
	// Resolving an expression hands it to the resolver method for its kind.
	public abstract partial class Expression {
		/// <summary>
		/// The method is virtual, so a subclass can replace this dispatch.
		/// </summary>
		public virtual IElement Resolve(ISourceTreeResolver resolver) {
			SourceTreeResolver sourceResolver = resolver as SourceTreeResolver;
			if (sourceResolver == null)
				return null;
			// The first matching test wins. So an expression that implements several of these
			// interfaces goes to the earliest overload; for example, relational and logical
			// operations are tested before IBinaryOperatorExpression.
			if (this is IMethodCallExpression)
				return sourceResolver.Resolve((IMethodCallExpression)this);
			if (this is IObjectCreationExpression)
				return sourceResolver.Resolve((IObjectCreationExpression)this);
			if (this is IPrimitiveExpression)
				return sourceResolver.Resolve((IPrimitiveExpression)this);
			if (this is IRelationalOperationExpression)
				return sourceResolver.Resolve((IRelationalOperationExpression)this);
			if (this is ILogicalOperationExpression)
				return sourceResolver.Resolve((ILogicalOperationExpression)this);
			if (this is IBinaryOperatorExpression)
				return sourceResolver.Resolve((IBinaryOperatorExpression)this);
			if (this is IUnaryOperatorExpression)
				return sourceResolver.Resolve((IUnaryOperatorExpression)this);
			if (this is IAssignmentExpression)
				return sourceResolver.Resolve((IAssignmentExpression)this);
			if (this is IArgumentDirectionExpression)
				return sourceResolver.Resolve((IArgumentDirectionExpression)this);
			if (this is IThisReferenceExpression)
				return sourceResolver.Resolve((IThisReferenceExpression)this);
			if (this is IBaseReferenceExpression)
				return sourceResolver.Resolve((IBaseReferenceExpression)this);
			// Type and method references are tested before the general element reference, so they
			// reach their own overloads.
			if (this is ITypeReferenceExpression)
				return sourceResolver.Resolve((ITypeReferenceExpression)this);
			if (this is IMethodReferenceExpression)
				return sourceResolver.Resolve((IMethodReferenceExpression)this);
			if (this is IElementReferenceExpression)
				return sourceResolver.Resolve((IElementReferenceExpression)this);
			return null;
		}
	}
}
