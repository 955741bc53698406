/*
 * A binary operator expression kind with no members beyond IBinaryOperatorExpression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface INullCoalescingExpression : IBinaryOperatorExpression {

	}
}
