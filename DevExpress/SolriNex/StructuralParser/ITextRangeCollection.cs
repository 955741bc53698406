/*
 * A non-generic collection of text ranges with typed index access.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITextRangeCollection : System.Collections.ICollection {
		TextRange this[int index] { get; }
	}
}
