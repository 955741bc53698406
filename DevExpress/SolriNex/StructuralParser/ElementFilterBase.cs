namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A filter that by default looks at the given elements only; filters that search the whole
	/// tree below them override SkipChildren.
	/// </summary>
	public abstract class ElementFilterBase : IElementFilter, IElementCollectionFilter {
		public abstract bool Apply(IElement element);

		public virtual bool SkipChildren(IElement element) {
			return true;
		}

		public virtual IElementCollection Apply(IElementCollection elements) {
			return ElementCollector.CollectElements(elements, this);
		}
	}
}
