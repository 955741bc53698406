namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Passes what its inner filter rejects.
	/// </summary>
	public class InversionFilter : ElementFilterBase {
		IElementFilter _Filter;

		public InversionFilter(IElementFilter filter) {
			_Filter = filter;
		}
		public override bool Apply(IElement element) {
			return element != null && !_Filter.Apply(element);
		}
	}
}
