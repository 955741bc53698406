/*
 * A reference expression kind that adds no members to IReferenceExpression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IBaseReferenceExpression : IReferenceExpression {

	}
}
