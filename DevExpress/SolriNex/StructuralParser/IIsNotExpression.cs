/*
 * An expression kind with no members beyond IExpression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IIsNotExpression : IExpression {

	}
}
