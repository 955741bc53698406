namespace DevExpress.SolriNex.StructuralParser.MetaData
{
	/// <summary>
	/// One-byte codes of the metadata element kinds in the binary form; 0 stands for a null element
	/// and no kind may use it.
	/// </summary>
	public enum LiteMetaDataElementType : byte
	{
		NamespaceElement = 1,
		ClassElement,
		TypeParameterElement,
		ModuleElement,
		StructElement,
		InterfaceElement,
		AttributeElement,
		ProcedureElement,
		ProcedurePrototype,
		DelegateElement,
		PropertyElement,
		EnumerationElement,
		ConstructorElement,
		ConstructorPrototype,
		DestructorElement,
		DestructorPrototype,
		FinalizerElement,
		FinalizerPrototype,
		EnumElement,
		EventElement,
		FieldElement,
		FunctionElement,
		FunctionPrototype,
		IndexerPropertyElement,
		ParameterElement,
		OptionalParameterElement,
		ArrayTypeReferenceExpression,
		QualifiedGenericTypeReferenceExpression,
		QualifiedTypeReferenceExpression,
		SimpleGenericTypeReferenceExpression,
		SimpleTypeReferenceExpression,
		ConstElement
	}
}
