namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Passes an element only when both filters pass it.
	/// </summary>
	public class ComplexAndFilter : ElementFilterBase {
		IElementFilter _First;
		IElementFilter _Second;

		public ComplexAndFilter(IElementFilter first, IElementFilter second) {
			_First = first;
			_Second = second;
		}

		public override bool Apply(IElement element) {
			return _First.Apply(element) && _Second.Apply(element);
		}
	}
}
