namespace DevExpress.SolriNex.StructuralParser {
	public enum LanguageElementType {
		Unknown,
		Namespace,
		NamespaceReference,
		Class,
		Method,
		Property,
		Variable,
		InitializedVariable,
		Parameter,
		ElementReferenceExpression,
		MethodReferenceExpression,
		ArgumentDirectionExpression,
		HtmlElement
	}
}
