/*
 * A collection of member elements, read by index as members or enumerated as plain elements.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IMemberElementCollection : System.Collections.ICollection {
		System.Collections.Generic.IEnumerable<IElement> GetEnumerable();
		IMemberElement this[int index] { get; }
	}
}
