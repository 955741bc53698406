/*
 * A two-operand expression: left and right sides and the operator joining them.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IBinaryOperatorExpression : IExpression {
		IExpression LeftSide { get; }
		IExpression RightSide { get; }
		BinaryOperatorType BinaryOperator { get; }
	}
}
