/*
 * Matches namespaces by element type or by INamespaceElement. The collector is told not to search
 * inside members' children.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class NamespaceFilter: ElementFilterBase {

		public NamespaceFilter() { }

		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			return element.ElementType == LanguageElementType.Namespace ||
				element is INamespaceElement;
		}
		public override bool SkipChildren(IElement element) {
			return MemberFilter.IsMember(element);
		}
	}

}
