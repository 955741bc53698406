/*
 * Selects public parameterless methods: the combined filter is built once at construction and
 * reused, and the collection overload runs each element back through this class's own test.
 */
namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Combines the public visibility filter with the parameterless method filter; both must pass.
	/// </summary>
	public class PublicParameterLessMethodFilter: ElementFilterBase {
		ComplexAndFilter _Filter;
		public PublicParameterLessMethodFilter() {
			_Filter = BuildFilter();
		}

		ComplexAndFilter BuildFilter() {
			MemberVisibilityFilter visibilityFilter = new MemberVisibilityFilter(MemberVisibility.Public);
			ParameterLessMethodFilter methodFilter = new ParameterLessMethodFilter();
			return new ComplexAndFilter(visibilityFilter, methodFilter);
		}

		public override bool Apply(IElement element) {
			if(element == null) 
				return false;
			else return _Filter.Apply(element);
		}

		/// <summary>
		/// Never asks the collector to skip the children of any element, matching or not.
		/// </summary>
		public override bool SkipChildren(IElement element) {
			return false;
		}

		public override IElementCollection Apply(IElementCollection elements) {
			return ElementCollector.CollectElements(elements, this);
		}
	}
}
