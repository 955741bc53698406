/*
 * Takes an element collection and returns the collection that Apply produces from it.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementCollectionFilter {
		IElementCollection Apply(IElementCollection elements);
	}
}
