/*
 * The shapes a type reference can take, as set by the TypeReferenceExpression constructors.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public enum TypeReferenceType {
		Simple,
		Array,
		Pointer,
		Nullable
	}
}
