/*
 * A non-generic collection of type elements, without a typed indexer.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeElementCollection : System.Collections.ICollection {
	}
}
