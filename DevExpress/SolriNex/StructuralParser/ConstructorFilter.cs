/*
 * A filter that passes only methods whose IsConstructor flag is set.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class ConstructorFilter : ElementFilterBase {
		public override bool Apply(IElement element) {
			return ElementFilters.IsConstructor(element);
		}
	}
}
