/*
 * Selects methods that take no parameters and rejects every non-method. The collection overload
 * runs it through ElementCollector, searching all children.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class ParameterLessMethodFilter: ElementFilterBase {


		public ParameterLessMethodFilter() { }
		public override bool Apply(IElement element) {
			if(element == null) 
				return false;
			IMethodElement method = element as IMethodElement;
			if(method == null)
				return false;
			// A null parameter collection counts as having no parameters.
			return (method.Parameters == null || method.Parameters.Count == 0);
		}

		public override bool SkipChildren(IElement element) {
			return false;
		}

		public override IElementCollection Apply(IElementCollection elements) {
			return ElementCollector.CollectElements(elements, this);
		}
	}
}
