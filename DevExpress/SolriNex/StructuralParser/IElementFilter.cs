namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementFilter {
		bool Apply(IElement element);
		/// <summary>
		/// True when the children of the element are not to be searched.
		/// </summary>
		bool SkipChildren(IElement element);
	}
}
