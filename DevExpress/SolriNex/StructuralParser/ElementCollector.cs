namespace DevExpress.SolriNex.StructuralParser {
	public static partial class ElementCollector {
		/// <summary>
		/// Walks the elements and, unless the filter skips them, their children at every depth, in
		/// document order, returning those the filter passes.
		/// </summary>
		public static IElementCollection CollectElements(IElementCollection elements, IElementFilter filter) {
			IElementCollection result = new IElementCollection();
			Collect(elements, filter, result);
			return result;
		}

		static void Collect(IElementCollection elements, IElementFilter filter, IElementCollection result) {
			if(elements == null)
				return;
			for(int i = 0; i < elements.Count; i++) {
				IElement element = elements[i];
				if(filter.Apply(element))
					result.Add(element);
				if(element != null && !filter.SkipChildren(element))
					Collect(element.Children, filter, result);
			}
		}
	}
}
