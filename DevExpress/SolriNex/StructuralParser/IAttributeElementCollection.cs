/*
 * An indexed list of attribute elements with a Count, exposed for reading only.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IAttributeElementCollection {
		int Count { get; }
		IAttributeElement this[int index] { get; }
	}
}
