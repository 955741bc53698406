/*
 * Accepts an element only when it is not null and the wrapped predicate returns true for it.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	public class PredicateElementFilter : ElementFilterBase {
		Predicate<IElement> _Predicate;

		public PredicateElementFilter(Predicate<IElement> predicate) {
			_Predicate = predicate;
		}
		public override bool Apply(IElement element) {
			return element != null && _Predicate(element);
		}
	}
}
