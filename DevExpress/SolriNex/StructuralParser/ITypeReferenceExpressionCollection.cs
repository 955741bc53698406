/*
 * A non-generic collection of type references with typed index access.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeReferenceExpressionCollection : System.Collections.ICollection {
		ITypeReferenceExpression this[int index] { get; }
	}
}
