namespace DevExpress.SolriNex.StructuralParser
{
	// The attributes of a lite member, as the project symbol cache merges them.
	abstract partial class LiteMemberElement
	{
		LiteAttributeElementCollection _Attributes;

		public void AddAttribute(LiteAttributeElement attribute)
		{
			if (_Attributes == null)
				_Attributes = new LiteAttributeElementCollection();
			LiteElementHelper.AddElement(this, _Attributes, attribute);
		}
		public IAttributeElementCollection Attributes
		{
			get { return _Attributes == null ? EmptyLiteElements.EmptyIAttributeElementCollection : _Attributes; }
		}
	}
}
