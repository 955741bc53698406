namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Passes an element that any of its filters passes.
	/// </summary>
	public class ComplexOrFilter : ElementFilterBase {
		IElementFilter[] _Filters;

		public ComplexOrFilter(params IElementFilter[] filters) {
			_Filters = filters;
		}
		public override bool Apply(IElement element) {
			foreach (IElementFilter filter in _Filters)
				if (filter != null && filter.Apply(element))
					return true;
			return false;
		}
	}
}
