/*
 * Matches properties, by element type or by the IPropertyElement interface; null is rejected.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class PropertyFilter: ElementFilterBase {

		public PropertyFilter(){}

		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			return element.ElementType == LanguageElementType.Property ||
				element is IPropertyElement;
		}
	}

}
