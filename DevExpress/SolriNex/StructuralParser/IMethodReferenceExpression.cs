/*
 * A reference expression kind that adds no members of its own.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IMethodReferenceExpression : IReferenceExpression {

	}
}
