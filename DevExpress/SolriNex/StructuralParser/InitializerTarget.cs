/*
 * Selects whether an initializer targets this class or an ancestor.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public enum InitializerTarget {
		ThisClass,
		Ancestor
	}
}
