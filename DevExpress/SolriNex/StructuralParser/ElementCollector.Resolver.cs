/*
 * Builds a new IElementCollection from the elements a filter passes, one level deep. Filter tests
 * each given element, and CollectDirectChildren applies Filter to a parent's Children, or to the
 * children of every parent in a collection.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	// Collecting without descending: only the given elements or the children of the given parents.
	public static partial class ElementCollector {
		/// <summary>
		/// A null filter passes every element. Null input gives an empty collection, never null.
		/// </summary>
		public static IElementCollection Filter(IEnumerable elements, IElementFilter filter) {
			IElementCollection result = new IElementCollection();
			if (elements == null)
				return result;
			foreach (IElement element in elements)
				if (filter == null || filter.Apply(element))
					result.Add(element);
			return result;
		}
		public static IElementCollection CollectDirectChildren(IElement parent, IElementFilter filter) {
			return parent == null ? new IElementCollection() : Filter(parent.Children, filter);
		}
		public static IElementCollection CollectDirectChildren(IElementCollection parents, IElementFilter filter) {
			IElementCollection result = new IElementCollection();
			if (parents == null)
				return result;
			// Children are appended in the order of their parents.
			foreach (IElement parent in parents)
				result.AddRange(CollectDirectChildren(parent, filter));
			return result;
		}
	}
}
