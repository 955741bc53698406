namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Shared empty collections that lite elements return instead of allocating their own.
	/// </summary>
	static class EmptyLiteElements
	{
		public static readonly ITextRangeCollection EmptyTextRangeCollection = new TextRangeCollection();
		public static readonly ISourceFileCollection EmptyISourceFileCollection = new SourceFileCollection();
		public static readonly IAttributeElementCollection EmptyIAttributeElementCollection = new LiteAttributeElementCollection();
		public static readonly IExpressionCollection EmptyIExpressionCollection = new ExpressionCollection();
		public static readonly IElementCollection EmptyIElementCollection = new IElementCollection();
	}
}
