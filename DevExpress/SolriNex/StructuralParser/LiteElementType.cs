namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// One-byte codes of the lite kinds that are not metadata kinds. They start at 128 so that
	/// they never meet a LiteMetaDataElementType code in the same stream.
	/// </summary>
	enum LiteElementType : byte
	{
		ArrayTypeElement = 128,
		AnonymousTypeElement,
		PropertyElement,
		TypeReferenceExpression,
		NamespaceElement,
		ClassElement,
		StructElement,
		MethodElement,
		FieldElement,
		ParameterElement,
		TypeParameterElement,
		AttributeElement
	}
}
