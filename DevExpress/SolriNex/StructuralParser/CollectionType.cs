namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// One-byte codes of the element collections in the binary form.
	/// </summary>
	enum CollectionType : byte
	{
		ElementCollection = 1,
		AttributeElementCollection
	}
}
