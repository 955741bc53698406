/*
 * A non-generic collection of source files with typed index access.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ISourceFileCollection : System.Collections.ICollection {
		ISourceFile this[int index] { get; }
	}
}
