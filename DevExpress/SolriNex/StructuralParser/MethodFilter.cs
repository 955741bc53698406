/*
 * Selects methods, by element type or by the IMethodElement interface. The collection overload
 * gathers matches through ElementCollector and searches inside every element's children.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class MethodFilter: ElementFilterBase {

		public MethodFilter(){}

		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			return element.ElementType == LanguageElementType.Method ||
				element is IMethodElement;
		}

		public override bool SkipChildren(IElement element) {
			return false;
		}

		public override IElementCollection Apply(IElementCollection elements) {
			return ElementCollector.CollectElements(elements, this);
		}
	}
}
