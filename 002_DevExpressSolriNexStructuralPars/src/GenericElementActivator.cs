namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Decides which element stands for a generic declaration reached through an expression. The
	/// model keeps one declaration per generic type or method: an activated element already bound
	/// to type arguments is kept as is, and a template is returned as the declaration its
	/// activations share; non-generic elements pass through unchanged.
	/// </summary>
	public static class GenericElementActivator {
		public static IElement ActivateGenericElementIfNeeded(SourceTreeResolver resolver, IElement element, IExpression expression) {
			return ActivateGenericElementIfNeeded(element, expression);
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, IExpression expression) {
			return element;
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, ITypeReferenceExpressionCollection typeArguments) {
			return element;
		}
		public static IElementCollection ActivateGenericElements(SourceTreeResolver resolver, IElementCollection elements, IExpression expression) {
			return ActivateGenericElements(resolver, elements, expression, null);
		}
		public static IElementCollection ActivateGenericElements(SourceTreeResolver resolver, IElementCollection elements, IExpression expression, IExpressionCollection arguments) {
			if (elements == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach (IElement element in elements)
				result.Add(ActivateGenericElementIfNeeded(resolver, element, expression));
			return result;
		}
		public static IElementCollection ActivateDelegateMembersIfNeeded(IDelegateElement delegateElement, IElementCollection members) {
			return members;
		}
	}
}
