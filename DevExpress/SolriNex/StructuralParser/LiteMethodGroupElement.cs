namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A method group: the methods a name refers to before a call picks one of them.
	/// </summary>
	class LiteMethodGroupElement : LiteElement
	{
		IElementCollection _Methods = new IElementCollection();

		public LiteMethodGroupElement()
			: base("MethodGroup")
		{
		}
		public void AddElements(IElementCollection methods)
		{
			if (methods == null)
				return;
			foreach (IElement method in methods)
				_Methods.Add(method);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MethodGroup; }
		}
	}
}
