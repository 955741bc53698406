/*
 * A binary operator expression kind that adds no members of its own.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ILogicalOperationExpression : IBinaryOperatorExpression {

	}
}
