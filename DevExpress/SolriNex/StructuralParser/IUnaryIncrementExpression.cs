/*
 * A unary operator expression kind that adds no members.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IUnaryIncrementExpression : IUnaryOperatorExpression {

	}
}
