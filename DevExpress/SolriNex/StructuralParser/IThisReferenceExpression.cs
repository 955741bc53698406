/*
 * A reference expression kind with no members of its own.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IThisReferenceExpression : IReferenceExpression {

	}
}
